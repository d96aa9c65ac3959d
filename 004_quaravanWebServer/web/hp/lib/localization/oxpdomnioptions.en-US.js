/* The HP panel needs no more script than js/core/core.min.js; the router inlines this file too. */
