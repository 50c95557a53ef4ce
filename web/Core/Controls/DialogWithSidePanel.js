// Client side of the DialogWithSidePanel control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.DialogWithSidePanel = function (element) { this.element = element; };
