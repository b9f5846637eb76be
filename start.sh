#!/usr/bin/env bash
# Starts the program connected to the device simulator: builds if needed, starts the simulator in
# the program's output folder (it links the port COM7 there), then the program with the
# pseudo-terminal preload, and stops the simulator when the program exits. Options are passed to
# the simulator, for example: bash start.sh --rs232
set -e
cd "$(dirname "$0")"
dotnet build src -nologo -v q
cd src/bin/Debug/net48
mono DeviceSimulator.exe "$@" > device-simulator.log 2>&1 &
simulator=$!
trap 'kill $simulator 2>/dev/null' EXIT
LD_PRELOAD="$PWD/libptyline.so" mono GALLAREN.exe
