// Client side of the RibbonItemsGroup control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.RibbonItemsGroup = function (element) { this.element = element; };
