// Client side of the AddressBar control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.AddressBar = function (element) { this.element = element; };
