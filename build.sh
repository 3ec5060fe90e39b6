#!/usr/bin/env bash
# Builds every part: the Windows API stand-in (gcc), the shell extension library, the program,
# the stand-ins in stubs/ and the tests. "bash build.sh test" then runs the tests under mono.
set -euo pipefail
cd "$(dirname "$0")"

mkdir -p stubs/winapi/lib
gcc -shared -fPIC -Wall -o stubs/winapi/lib/libUser32.so stubs/winapi/winapi.c
for name in Kernel32 user32 shell32; do
    cp stubs/winapi/lib/libUser32.so "stubs/winapi/lib/lib$name.so"
done

# The tests reference the program, the library and both C# stand-ins.
dotnet build -nologo -v q tests/PelvoTo.Tests.csproj

if [ "${1:-}" = "test" ]; then
    runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
    export LD_LIBRARY_PATH="$PWD/stubs/winapi/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
    # The tests keep their settings and uploads list in a home folder of their own.
    export HOME="$(mktemp -d)"
    log="$HOME/tests.log"
    status=0
    xvfb-run -a mono "$runner" tests/bin/Debug/net48/PelvoTo.Tests.dll 2>&1 | tee "$log" || status=$?
    awk '/Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+/ {
        gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t = $(i+1); if ($i == "Errors:") e = $(i+1); if ($i == "Failed:") f = $(i+1); if ($i == "Skipped:") s = $(i+1) }
        printf "%d passed, %d failed, %d skipped\n", t - e - f - s, e + f, s }' "$log"
    exit $status
fi
