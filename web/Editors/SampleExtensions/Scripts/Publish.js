// The Publish ribbon button the extension adds to the Sample editor page.
var SampleExtensions = SampleExtensions || {};
SampleExtensions.Publish = function () { };
