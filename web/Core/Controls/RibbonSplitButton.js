// Client side of the RibbonSplitButton control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.RibbonSplitButton = function (element) { this.element = element; };
