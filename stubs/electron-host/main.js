// Stand-in for Electron's host process. Electron cannot be installed here (its npm package
// downloads a binary), so this plain Node script plays its part for BradaRex: it starts the built
// program with the ports that Electron.NET expects, serves the socket that ElectronNET.API talks
// to (socket.io 2.x, Engine.IO protocol 3), and answers the two calls the program makes:
// createBrowserWindow, by printing the window's address for a browser, and showSaveDialog, by
// asking for a file path on this terminal.
//
// Usage: node main.js [path to BradaRex.dll]
const { spawn } = require('child_process');
const net = require('net');
const path = require('path');
const readline = require('readline');

const program = process.argv[2] ||
    path.join(__dirname, '..', '..', 'BradaRex', 'bin', 'Debug', 'net10.0', 'BradaRex.dll');

function freePort() {
    return new Promise((resolve, reject) => {
        const server = net.createServer();
        server.on('error', reject);
        server.listen(0, () => {
            const { port } = server.address();
            server.close(() => resolve(port));
        });
    });
}

const terminal = readline.createInterface({ input: process.stdin, output: process.stdout });

async function main() {
    const socketPort = await freePort();
    const webPort = await freePort();

    const io = require('socket.io')(socketPort);
    let windowCount = 0;

    io.on('connection', (socket) => {
        socket.on('createBrowserWindow', (options, loadUrl) => {
            windowCount++;
            console.log(`[electron-host] window ${windowCount}: open ${loadUrl} in a browser`);
            socket.emit('BrowserWindowCreated', windowCount);
        });

        socket.on('showSaveDialog', (browserWindow, options, guid) => {
            const filters = ((options && options.filters) || [])
                .map((filter) => `${filter.name} (${filter.extensions.map((x) => '*.' + x).join(', ')})`)
                .join('; ');
            terminal.question(`[electron-host] save dialog, ${filters || 'all files'}: file path (empty line cancels)> `, (answer) => {
                socket.emit('showSaveDialogComplete' + guid, answer.trim());
            });
        });
    });

    const child = spawn('dotnet', [program, `/electronPort=${socketPort}`, `/electronWebPort=${webPort}`], {
        stdio: ['ignore', 'inherit', 'inherit']
    });
    child.on('exit', (code) => process.exit(code === null ? 1 : code));
    process.on('SIGINT', () => child.kill('SIGINT'));
    process.on('SIGTERM', () => child.kill('SIGTERM'));
}

main();
