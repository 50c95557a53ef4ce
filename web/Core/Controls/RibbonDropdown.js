// Client side of the RibbonDropdown control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.RibbonDropdown = function (element) { this.element = element; };
