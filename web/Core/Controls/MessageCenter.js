// Client side of the MessageCenter control.
var Tridion = Tridion || {};
Tridion.Controls = Tridion.Controls || {};
Tridion.Controls.MessageCenter = function (element) { this.element = element; };
