// Client side of the DeckPage control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.DeckPage = function (element) { this.element = element; };
