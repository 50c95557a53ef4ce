// Client side of the TaskBar control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.TaskBar = function (element) { this.element = element; };
