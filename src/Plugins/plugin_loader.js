// Loads a plug-in's main.js and gives the program one function (data, callback) per plug-in.
// The program sends the command and its arguments as a JSON string; the plug-in's main.js exports
// one handler per command, which gets the parsed parameters and returns the answer (or a promise of it):
// an object { url, responseValue, message } or a bool.
const path = require('path');

exports.activatePlugin = function (pluginPath) {
    // The path is given relative to the scripts folder beside the plug-ins root ("../<root>/<folder>/main.js").
    const mainPath = require.resolve(path.resolve(__dirname, pluginPath));
    const plugin = require(mainPath);

    return function (data, callback) {
        try {
            const params = typeof data === 'string' ? JSON.parse(data) : data;
            const handler = plugin[params.command];
            if (params.command === '_evict') {
                // The plug-in is unloaded: the next activation reads main.js again.
                delete require.cache[mainPath];
                if (typeof handler !== 'function') {
                    callback(null, true);
                    return;
                }
            } else if (typeof handler !== 'function') {
                throw new Error("The plug-in has no handler for the command '" + params.command + "'");
            }
            Promise.resolve(handler(params)).then(result => callback(null, result), error => callback(error));
        } catch (e) {
            callback(e);
        }
    };
};
