// Client side of the Pager control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Pager = function (element) { this.element = element; };
