// ws-hypercard-win: the same page-side API (window.workstation) for plug-in windows that load this
// bundle on its own (HyperCard editor, Office manifest exporter) instead of workstation.js.
// The page-side API over the handlers WebBrowserFactoryBridge binds by name
// (_EnvironmentHandler, _DialogHandler, _SelectedObjectHandler, _MenuHandler, _WindowObjectHandler,
// _UtilitiesHandler, _DataHandler, _MessageBundleHandler). The host calls back into the page through
// functions set on those objects: ChangeEnvironmentMessage, BrowsingSelectionChangedMsg, Trigger,
// CanTrigger and OnClose.
(function (w) {
    if (w.workstation) {
        return;
    }
    function bind(name) {
        if (w[name]) {
            return Promise.resolve(w[name]);
        }
        return CefSharp.BindObjectAsync(name).then(function () { return w[name]; });
    }
    function parse(text) {
        return typeof text === 'string' && text !== '' ? JSON.parse(text) : text;
    }
    // A method that returns its answer.
    function call(name, method, args) {
        return bind(name).then(function (h) { return h[method].apply(h, args || []); });
    }
    // A method that answers through (resolve, reject) callbacks; several values come as an array.
    function promise(name, method, args) {
        return bind(name).then(function (h) {
            return new Promise(function (resolve, reject) {
                var answer = function () { resolve(arguments.length > 1 ? Array.prototype.slice.call(arguments) : arguments[0]); };
                h[method].apply(h, (args || []).concat([answer, function (e) { reject(parse(e)); }]));
            });
        });
    }
    // Sets a function the host calls on the bound object.
    function hook(name, fn, impl) {
        return bind(name).then(function (h) { h[fn] = impl; return h; });
    }

    var commands = {}, postListeners = [], closeHandler = null;

    w.workstation = {
        environments: {
            getCurrent: function () { return call('_EnvironmentHandler', 'getCurrentEnvironment').then(parse); },
            getAvailable: function () { return promise('_EnvironmentHandler', 'getAvailableEnvironments').then(parse); },
            onChange: function (fn) {
                return hook('_EnvironmentHandler', 'ChangeEnvironmentMessage', function (json) { fn(parse(json)); });
            }
        },
        dialogs: {
            confirm: function (message, info) {
                return promise('_DialogHandler', 'popUpConfirmation', [message, info || '']).then(parse);
            },
            showError: function (message, title, info, buttonCaption) {
                return promise('_DialogHandler', 'showError', [message, title || '', info || '', buttonCaption || '']).then(parse);
            },
            // Resolves {folder, fileName, canOverwrite, shouldCertify}; rejects on cancel.
            showSaveDialog: function (fileName, title, subtype, showCertify) {
                return promise('_DialogHandler', 'showSaveDialog', [fileName, title || '', subtype || 0, !!showCertify]).then(function (a) {
                    a = a || [];
                    return { folder: parse(a[0]), fileName: a[1], canOverwrite: a[2], shouldCertify: a[3] };
                });
            }
        },
        selectedObject: {
            get: function () { return call('_SelectedObjectHandler', 'getSelectedObjectJson').then(parse); },
            getAccessPermissions: function () { return call('_SelectedObjectHandler', 'getAccessPermissionsJson').then(parse); },
            getEnvironment: function () { return call('_SelectedObjectHandler', 'getCurrentEnvironmentJson').then(parse); },
            getProject: function () { return call('_SelectedObjectHandler', 'getCurrentProjectJson').then(parse); },
            getAdditionalInformation: function () { return promise('_SelectedObjectHandler', 'getAdditionalInformation').then(parse); },
            getCachedImage: function () { return call('_SelectedObjectHandler', 'getCachedImage'); },
            setCachedImage: function (base64) { return call('_SelectedObjectHandler', 'setCachedImage', [base64]); },
            notifyObjectUpdated: function (obj) { return call('_SelectedObjectHandler', 'notifyObjectUpdated', [JSON.stringify(obj)]); },
            onSelectionChanged: function (fn) {
                return hook('_SelectedObjectHandler', 'BrowsingSelectionChangedMsg', function (json) { fn(parse(json)); });
            }
        },
        menus: {
            trigger: function (menuKey) { return promise('_MenuHandler', 'triggerMenu', [menuKey]).then(parse); },
            // fn({event_name, item_key}) returns (or resolves) the command's answer.
            onCommand: function (fn) {
                return hook('_MenuHandler', 'Trigger', function (json) {
                    var cmd = parse(json);
                    return Promise.resolve(fn(cmd)).then(function (result) {
                        return call('_MenuHandler', 'commandCallback', [cmd.item_key, { Response: result === undefined ? true : result }]);
                    });
                });
            }
        },
        window: {
            getTitle: function () { return call('_WindowObjectHandler', 'getTitle'); },
            setTitle: function (title) { return call('_WindowObjectHandler', 'setTitle', [title]); },
            close: function () { return call('_WindowObjectHandler', 'closeWindow'); },
            postMessage: function (message) { return call('_WindowObjectHandler', 'onPostMessage', [message]); },
            onPostMessage: function (fn) { postListeners.push(fn); return windowHooks(); },
            // fn() returns true to keep the window open.
            onClose: function (fn) { closeHandler = fn; return windowHooks(); },
            onCommand: function (name, fn) { commands[name] = fn; return windowHooks(); }
        },
        utilities: {
            getHelpBaseUrl: function (lang) { return call('_UtilitiesHandler', 'getHelpBaseUrl', [lang || null]); },
            getEnvironmentInfo: function () { return promise('_UtilitiesHandler', 'getEnvironmentInfo').then(parse); }
        },
        data: {
            addDefaultRequestHeader: function (name, value) { return call('_DataHandler', 'addDefaultRequestHeader', [name, value]); },
            removeDefaultRequestHeader: function (name) { return call('_DataHandler', 'removeDefaultRequestHeader', [name]); }
        },
        messages: {
            get: function () {
                return w.messageBundle ? Promise.resolve(w.messageBundle) : call('_MessageBundleHandler', 'getMessageBundle').then(parse);
            }
        }
    };

    function windowHooks() {
        return bind('_WindowObjectHandler').then(function (h) {
            h.OnClose = function () { return closeHandler ? closeHandler() === true : false; };
            h.CanTrigger = function (name) { return typeof commands[name] === 'function'; };
            h.Trigger = function (json) {
                var e = parse(json);
                if (e.name === 'OnPostMessage') {
                    postListeners.forEach(function (fn) { fn(e.payload); });
                    return true;
                }
                Promise.resolve(commands[e.name](e)).then(function (result) {
                    h.commandCallback(e.command, { Response: result === undefined ? true : result });
                });
                return true;
            };
            return h;
        });
    }
})(window);
