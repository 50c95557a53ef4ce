// Client side of the ContextMenu control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.ContextMenu = function (element) { this.element = element; };
