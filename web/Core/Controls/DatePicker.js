// Client side of the DatePicker control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.DatePicker = function (element) { this.element = element; };
