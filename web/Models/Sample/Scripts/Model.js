// Sample model: the item factory and item type.
Tridion.Type.registerNamespace("Sample.Model");
Sample.Model.Item = function (id) { this.id = id; };
Sample.Model.ItemFactory = { create: function (id) { return new Sample.Model.Item(id); } };
