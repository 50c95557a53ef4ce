// Client side of the RibbonPage control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.RibbonPage = function (element) { this.element = element; };
