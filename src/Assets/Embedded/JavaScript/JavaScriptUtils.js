// jsUtils: helpers the host's bridges call in a page (jsUtils.loader.script(url)) and the
// embedded editor scripts use to reach the handlers the host binds by name.
(function (w) {
    if (w.jsUtils) {
        return;
    }
    w.jsUtils = {
        loader: {
            // Adds a script tag; resolves once it has run.
            script: function (url) {
                return new Promise(function (resolve, reject) {
                    var s = document.createElement('script');
                    s.src = url;
                    s.onload = function () { resolve(url); };
                    s.onerror = function () { reject(new Error('Could not load ' + url)); };
                    (document.head || document.documentElement).appendChild(s);
                });
            }
        },
        // Resolves with the host object bound under this name (CefSharp binds it on first request).
        bind: function (name) {
            if (w[name]) {
                return Promise.resolve(w[name]);
            }
            return CefSharp.BindObjectAsync(name).then(function () { return w[name]; });
        },
        // Calls a handler method that answers through (resolve, reject) callbacks; several answer
        // values come back as an array.
        promise: function (handler, method, args) {
            return new Promise(function (resolve, reject) {
                var answer = function () { resolve(arguments.length > 1 ? Array.prototype.slice.call(arguments) : arguments[0]); };
                handler[method].apply(handler, (args || []).concat([answer, reject]));
            });
        },
        parse: function (text) {
            return typeof text === 'string' && text !== '' ? JSON.parse(text) : text;
        },
        text: function (key, fallback) {
            return (w.messageBundle && w.messageBundle[key]) || fallback;
        },
        el: function (tag, attrs, children) {
            var e = document.createElement(tag);
            Object.keys(attrs || {}).forEach(function (k) {
                if (k.indexOf('on') === 0) { e.addEventListener(k.substring(2), attrs[k]); } else { e[k] = attrs[k]; }
            });
            (children || []).forEach(function (c) { e.appendChild(typeof c === 'string' ? document.createTextNode(c) : c); });
            return e;
        }
    };
})(window);
