// Client side of the Tree control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Tree = function (element) { this.element = element; };
