// Client side of the SourceEditor control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.SourceEditor = function (element) { this.element = element; };
