// Client side of the TabControl control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.TabControl = function (element) { this.element = element; };
