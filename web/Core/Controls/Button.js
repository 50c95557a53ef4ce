// Client side of the Button control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Button = function (element) { this.element = element; };
