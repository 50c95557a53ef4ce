// Client side of the DrilldownList control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.DrilldownList = function (element) { this.element = element; };
