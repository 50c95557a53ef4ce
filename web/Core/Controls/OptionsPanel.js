// Client side of the OptionsPanel control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.OptionsPanel = function (element) { this.element = element; };
