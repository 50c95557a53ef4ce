// Client side of the RibbonGroup control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.RibbonGroup = function (element) { this.element = element; };
