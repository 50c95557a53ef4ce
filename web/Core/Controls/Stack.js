// Client side of the Stack control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Stack = function (element) { this.element = element; };
