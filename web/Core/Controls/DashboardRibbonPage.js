// Client side of the DashboardRibbonPage control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.DashboardRibbonPage = function (element) { this.element = element; };
