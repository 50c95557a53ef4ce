// Client side of the TabBase control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.TabBase = function (element) { this.element = element; };
