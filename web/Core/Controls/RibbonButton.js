// Client side of the RibbonButton control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.RibbonButton = function (element) { this.element = element; };
