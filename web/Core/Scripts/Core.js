// Core framework: configuration and command registries filled by the generated configuration scripts.
var $config = { registerItemTypes: function (idMatch, factory, types) { this.ItemTypes = types; }, setCacheMaxAge: function () { }, registerItemTypeExtension: function () { } };
var $commands = { list: {}, registerCommand: function (name, command) { this.list[name] = command; }, registerCommandExtension: function () { } };
