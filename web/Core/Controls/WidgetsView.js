// Client side of the WidgetsView control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.WidgetsView = function (element) { this.element = element; };
