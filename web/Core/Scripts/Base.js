// Core base: the Tridion namespace and type registration.
var Tridion = Tridion || {};
Tridion.Type = { registerNamespace: function (name) { var ns = window; name.split(".").forEach(function (part) { ns = ns[part] = ns[part] || {}; }); return ns; } };
