// Client side of the Date control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Date = function (element) { this.element = element; };
