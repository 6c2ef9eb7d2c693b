// The host's part for payments: loads OnlinePaymentNodeInterop.Startup through edge-js with the twelve
// callbacks it subscribes (each prints the event it receives as one line), then calls the functions
// named on the command line, in order, with their JSON inputs, printing each result. A prompt that
// waits for the host (requestDataEvent, displayMenuEvent) is answered from the next line of standard
// input, through SetDefaultValue or SetMenuOption. An input value "$Function.Property" stands for that
// property of the result of the function called before.
// Usage: node host/payment.js FUNCTION '{...}' [FUNCTION '{...}' ...]
const path = require('path');
const readline = require('readline');
const edge = require('edge-js');

const lines = [], readers = [];
const reader = readline.createInterface({ input: process.stdin }).on('line', line => readers.length ? readers.shift()(line) : lines.push(line));
const nextLine = () => new Promise(resolve => lines.length ? resolve(lines.shift()) : readers.push(resolve));

let payment;
const answers = { requestDataEvent: 'SetDefaultValue', displayMenuEvent: 'SetMenuOption' };
const callbacks = {};
for (const name of ['collectStatusEvent', 'defaultValueEvent', 'displayMenuEvent', 'displayMessageEvent', 'displayErrorEvent', 'confirmInformationEvent',
    'requestDataEvent', 'waitWindowEvent', 'cancelPaymentsOnOrderEvent', 'activeServerChangedEvent', 'dialupOperatorEvent', 'showQrCodeEvent']) {
    callbacks[name] = (event, callback) => {
        console.log(`${name} ${JSON.stringify(event)}`);
        if (answers[name])
            nextLine().then(value => payment[answers[name]]({ value }, () => {}));
        callback(null, null);
    };
}

const startup = edge.func({
    assemblyFile: path.join(__dirname, '../OnlinePaymentNodeInterop/bin/Debug/net48/OnlinePaymentNodeInterop.dll'),
    typeName: 'OnlinePaymentNodeInterop.Startup',
    methodName: 'Invoke'
});

startup(callbacks, async (error, interop) => {
    if (error) throw error;
    payment = interop;
    const calls = process.argv.slice(2), results = {};
    for (let i = 0; i < calls.length; i += 2) {
        const input = (calls[i + 1] || '{}').replace(/"\$(\w+)\.(\w+)"/g, (text, name, property) => JSON.stringify(results[name][property]));
        results[calls[i]] = await new Promise((resolve, reject) =>
            interop[calls[i]](JSON.parse(input), (error, result) => error ? reject(error) : resolve(result)));
        console.log(`${calls[i]} ${JSON.stringify(results[calls[i]])}`);
    }
    // Events a call raised on Node's thread come after its result: node exits once they are printed.
    reader.close();
});
