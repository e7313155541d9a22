// Row-level filter editor (local://code/html/generic.html): shows the trustee's filter expression
// from rowLevelFilterEditorHandler for editing, browses an attribute's elements, and saves
// {"expression": ...} back to the host.
(function () {
    var el = jsUtils.el, handler = null;
    var root = document.getElementById('app') || document.body;

    // The attributes named in the dataset definition: any object there with an id and a name.
    function attributes(node, out) {
        if (Array.isArray(node)) { node.forEach(function (n) { attributes(n, out); }); }
        else if (node && typeof node === 'object') {
            if (typeof node.id === 'string' && (node.name || node.n)) { out.push({ id: node.id, name: node.name || node.n }); }
            Object.keys(node).forEach(function (k) { attributes(node[k], out); });
        }
        return out;
    }
    function names(result) {
        var list = (result && (result.elements || result.items)) || (Array.isArray(result) ? result : []);
        return list.map(function (e) { return e.name || e.display || e.displayName || e.id || JSON.stringify(e); });
    }

    function render(params) {
        var text = el('textarea', { id: 'expression', rows: 12, cols: 80, value: JSON.stringify(params.filterExpression || {}, null, 2) });
        var attribute = el('select', { id: 'attribute' }, attributes(params.reportDefinition, []).map(function (a) {
            return el('option', { value: a.id }, [a.name]);
        }));
        var pattern = el('input', { id: 'pattern', placeholder: 'Search' });
        var results = el('ul', { id: 'elements' });
        var error = el('div', { id: 'error' });
        root.innerHTML = '';
        root.appendChild(el('div', {}, [text]));
        root.appendChild(el('div', {}, [attribute, pattern, el('button', { id: 'search', onclick: function () {
            results.innerHTML = '';
            var options = { attributeID: attribute.value, searchPattern: pattern.value, offset: '0', limit: '50', useRestAPI: true };
            jsUtils.promise(handler, 'getAttributeElements', [options]).then(function (json) {
                names(jsUtils.parse(json)).forEach(function (n) { results.appendChild(el('li', {}, [n])); });
            }, function (e) { error.textContent = (jsUtils.parse(e) || {}).Message || String(e); });
        } }, ['Search'])]));
        root.appendChild(results);
        root.appendChild(error);
        root.appendChild(el('div', {}, [
            el('button', { id: 'ok', onclick: function () {
                var expression;
                try { expression = JSON.parse(text.value); } catch (e) { error.textContent = e.message; return; }
                handler.saveChanges(JSON.stringify({ expression: expression })).then(function () { handler.closeWindow(); });
            } }, ['OK']),
            el('button', { id: 'cancel', onclick: function () { handler.closeWindow(); } }, ['Cancel']),
            el('button', { id: 'help', onclick: function () { handler.showHelpPage('Security_filters.htm'); } }, ['Help'])
        ]));
    }

    jsUtils.bind('rowLevelFilterEditorHandler').then(function (h) {
        handler = h;
        return h.generateParameters();
    }).then(function (json) { render(JSON.parse(json)); });
})();
