// VLDB editor (local://code/Tools/index.html#/vldb/editor): edits the property values given by
// vldbEditorHandler and hands back the lookup table (key -> new value) and the property sets to PUT.
(function () {
    var el = jsUtils.el, handler = null, sets = [], lookup = {}, selected = null;
    var root = document.getElementById('app') || document.body;

    function key(set, prop) { return set.name + '/' + prop.name; }
    function current(set, prop) {
        var k = key(set, prop);
        return Object.prototype.hasOwnProperty.call(lookup, k) ? lookup[k] : prop.value;
    }
    // Input text back to the type of the original value.
    function show(v) { return v === undefined || v === null ? '' : String(v); }
    function typed(text, like) {
        if (typeof like === 'number') { return Number(text); }
        if (typeof like === 'boolean') { return text === 'true'; }
        return text;
    }
    function save(newLookup, putData) {
        handler.saveConfiguration(JSON.stringify(newLookup), JSON.stringify(putData)).then(function () {
            handler.closeWindow();
        });
    }

    function render() {
        root.innerHTML = '';
        var inputs = [];
        var table = el('table', {}, [el('tr', {}, ['Property Set', 'Property', 'Value', 'Default'].map(function (h) { return el('th', {}, [h]); }))]);
        sets.forEach(function (set) {
            (set.properties || []).forEach(function (prop) {
                var v = current(set, prop);
                var input = el('input', { value: show(v) });
                inputs.push({ set: set, prop: prop, input: input, was: v });
                var row = el('tr', {}, [el('td', {}, [set.name]), el('td', {}, [prop.name]), el('td', {}, [input]),
                    el('td', {}, [show(prop.defaultValue)])]);
                if (key(set, prop) === selected) { row.className = 'selected'; setTimeout(function () { input.focus(); }, 0); }
                table.appendChild(row);
            });
        });
        root.appendChild(table);
        root.appendChild(el('div', {}, [
            el('button', { id: 'ok', onclick: function () {
                var newLookup = {}, bySet = {}, changed = false;
                Object.keys(lookup).forEach(function (k) { if (k !== 'unchanged') { newLookup[k] = lookup[k]; } });
                inputs.forEach(function (i) {
                    var value = typed(i.input.value, i.prop.value);
                    if (show(i.was) !== i.input.value) { newLookup[key(i.set, i.prop)] = value; changed = true; }
                    if (Object.prototype.hasOwnProperty.call(newLookup, key(i.set, i.prop))) {
                        (bySet[i.set.name] = bySet[i.set.name] || []).push({ name: i.prop.name, value: newLookup[key(i.set, i.prop)] });
                    }
                });
                // Nothing changed: the summary keeps what it holds (an empty table would ask for a reset).
                if (!changed) { handler.closeWindow(); return; }
                save(newLookup, Object.keys(bySet).map(function (n) { return { name: n, properties: bySet[n] }; }));
            } }, ['OK']),
            // An empty lookup table asks the host to reset every property to its default.
            el('button', { id: 'reset', onclick: function () { save({}, sets); } }, ['Reset to Default']),
            el('button', { id: 'cancel', onclick: function () { handler.closeWindow(); } }, ['Cancel'])
        ]));
    }

    jsUtils.bind('vldbEditorHandler').then(function (h) {
        handler = h;
        return Promise.all([h.generateParameters(), h.getSelectedPropertyKey()]);
    }).then(function (r) {
        var p = JSON.parse(r[0]);
        sets = JSON.parse(p.Data || 'null') || [];
        lookup = JSON.parse(p.LookUptable || 'null') || {};
        selected = r[1];
        render();
    });
})();
