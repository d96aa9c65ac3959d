/* Script of the EWB on-screen keyboard (keyboard.js; the keys EwbTools.GenerateKeyboard writes): a key adds its
   character of the current level (keyb1, with shift keyb2, with alt keyb3; SPC a space) to the search text,
   the arrow key takes the last one off, Esc clears it; the page's onKeyboardChange hears every change. */
var kbLevel = 1;
function kbChanged(text) {
  var s = document.getElementById('div_project_search_string');
  if (s) s.textContent = text;
  if (window.onKeyboardChange) window.onKeyboardChange(text);
}
function onloadKeyboard() {
  var keys = document.getElementsByTagName('button');
  for (var i = 0; i < keys.length; i++) {
    if (keys[i].className != 'keyboard_key') continue;
    keys[i].onclick = function () {
      var s = document.getElementById('div_project_search_string'), text = s ? s.textContent : '';
      if (this.id == 'key_shift' || this.id == 'key_alt') { kbLevel = kbLevel == 1 ? (this.id == 'key_shift' ? 2 : 3) : 1; return; }
      if (this.id == 'key_esc') { kbChanged(''); return; }
      if (this.id == 'key_del') { kbChanged(text.substring(0, text.length - 1)); return; }
      var a = this.getElementsByTagName('a')[kbLevel - 1], c = a ? a.textContent : '';
      kbLevel = 1;
      if (c) kbChanged(text + (c == 'SPC' ? ' ' : c));
    };
  }
}
