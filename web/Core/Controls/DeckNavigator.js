// Client side of the DeckNavigator control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.DeckNavigator = function (element) { this.element = element; };
