// VLDB summary (local://code/Tools/index.html#/vldb/summary): lists the object's VLDB properties
// from vldbSummaryHandler, opens the editor for one, exports them as CSV. The host pushes the edited
// lookup table through window.store (VLDB_SET_PROPERTY_DATA_LOOKUP).
(function () {
    var el = jsUtils.el, handler = null, sets = [], lookup = {}, canEdit = false;
    var root = document.getElementById('app') || document.body;

    function key(set, prop) { return set.name + '/' + prop.name; }
    function valueOf(set, prop) {
        var k = key(set, prop);
        if (Object.prototype.hasOwnProperty.call(lookup, k)) { return lookup[k]; }
        // An empty table is a reset: every property goes back to its default.
        return Object.keys(lookup).length === 0 ? prop.defaultValue : prop.value;
    }
    function show(v) { return v === undefined || v === null ? '' : String(v); }
    function rows() {
        var out = [];
        sets.forEach(function (set) {
            (set.properties || []).forEach(function (prop) { out.push({ set: set, prop: prop }); });
        });
        return out;
    }
    function csv(v) { return '"' + show(v).replace(/"/g, '""') + '"'; }

    function render() {
        root.innerHTML = '';
        root.appendChild(el('button', { id: 'export', onclick: function () {
            var lines = ['Property Set,Property,Value,Default'].concat(rows().map(function (r) {
                return [r.set.name, r.prop.name, valueOf(r.set, r.prop), r.prop.defaultValue].map(csv).join(',');
            }));
            handler.exportCSVFile(lines.join('\r\n'));
        } }, [jsUtils.text('VLDBExport', 'Export to CSV')]));
        var table = el('table', {}, [el('tr', {}, ['Property Set', 'Property', 'Value', 'Default', ''].map(function (h) { return el('th', {}, [h]); }))]);
        rows().forEach(function (r) {
            table.appendChild(el('tr', {}, [
                el('td', {}, [r.set.name]), el('td', {}, [r.prop.name]),
                el('td', {}, [show(valueOf(r.set, r.prop))]), el('td', {}, [show(r.prop.defaultValue)]),
                el('td', {}, canEdit ? [el('button', { onclick: function () { handler.openEditVLDBWindow(key(r.set, r.prop)); } }, ['Edit'])] : [])
            ]));
        });
        root.appendChild(table);
    }

    window.store.subscribe(function (state) {
        lookup = state.lookUpTable || {};
        render();
    });

    jsUtils.bind('vldbSummaryHandler').then(function (h) {
        handler = h;
        return Promise.all([h.generateParameters(), h.canEditVLDBProperty()]);
    }).then(function (r) {
        var p = JSON.parse(r[0]);
        sets = p.vldbpropertysetlist || [];
        lookup = p.lookuptable || {};
        canEdit = r[1] === true;
        render();
    });
})();
