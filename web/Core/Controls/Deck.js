// Client side of the Deck control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.Deck = function (element) { this.element = element; };
