// Client side of the TableEditor control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.TableEditor = function (element) { this.element = element; };
