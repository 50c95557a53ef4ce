// Client side of the RibbonToolbar control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.RibbonToolbar = function (element) { this.element = element; };
