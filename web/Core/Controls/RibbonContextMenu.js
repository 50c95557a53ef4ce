// Client side of the RibbonContextMenu control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.RibbonContextMenu = function (element) { this.element = element; };
