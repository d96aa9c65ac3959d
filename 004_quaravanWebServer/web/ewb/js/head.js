/* Script of the EWB panel pages (every page loads /ewb/js/head.js after the core script): the onload hooks the
   pages call; a page's own script (select.js, ...) replaces its hook. */
function onloadHead() { }
function onloadMessage() { }
function onloadSelect() { }
function onloadPrintSelect() { }
function onloadProjectSelect() { }
function onloadCardAssign() { }
function onloadCardAssignAfterLogin() { }
function onloadKeyboard() { }
