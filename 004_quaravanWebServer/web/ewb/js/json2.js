/* JSON for the EWB panel browsers that have none (loaded on EB3 panels): the browser's own JSON where present,
   else parse through the script engine and a plain stringify of objects, arrays, strings, numbers and booleans. */
if (typeof JSON === 'undefined') {
  JSON = {
    parse: function (text) { return eval('(' + text + ')'); },
    stringify: function (v) {
      if (v === null || v === undefined) return 'null';
      if (typeof v === 'string') return '"' + v.replace(/[\\"]/g, '\\$&').replace(/\n/g, '\\n').replace(/\r/g, '\\r') + '"';
      if (typeof v !== 'object') return String(v);
      var out = [], k;
      if (v instanceof Array) { for (k = 0; k < v.length; k++) out.push(JSON.stringify(v[k])); return '[' + out.join(',') + ']'; }
      for (k in v) if (v.hasOwnProperty(k)) out.push(JSON.stringify(k) + ':' + JSON.stringify(v[k]));
      return '{' + out.join(',') + '}';
    }
  };
}
