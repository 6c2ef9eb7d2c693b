// The host's part for the printer: loads PrinterNodeInterop.Startup through edge-js, calls the
// function named on the command line with the JSON input given, and prints the result.
// Usage: node host/printer.js FUNCTION '{"printerName": "PDF", ...}'
const path = require('path');
const edge = require('edge-js');

const [name, json] = process.argv.slice(2);
const startup = edge.func({
    assemblyFile: path.join(__dirname, '../PrinterNodeInterop/bin/Debug/net48/PrinterNodeInterop.dll'),
    typeName: 'PrinterNodeInterop.Startup',
    methodName: 'Invoke'
});

startup(null, (error, printer) => {
    if (error) throw error;
    printer[name](JSON.parse(json || '{}'), (error, result) => {
        if (error) throw error;
        console.log(JSON.stringify(result));
        process.exit(0);
    });
});
