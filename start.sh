#!/usr/bin/env bash
# Starts the program as a user would, with the stand-ins it needs here: the upload server on
# localhost:8642 (unless one already answers there), the Windows API libraries on
# LD_LIBRARY_PATH, and a virtual display when there is none. Arguments go to the program
# (e.g. "files a.png b.png"). Run "bash build.sh" first.
set -euo pipefail
cd "$(dirname "$0")"
export LD_LIBRARY_PATH="$PWD/stubs/winapi/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
if ! (exec 3<>/dev/tcp/localhost/8642) 2>/dev/null; then
    mono stubs/UploadServer/bin/Debug/net48/UploadServer.exe 8642 "${SERVER_VERSION:-1.0.0.0}" &
    trap 'kill $! 2>/dev/null' EXIT
    sleep 1
fi
program="PelvoTo.Uploader/bin/Debug/net48/Pict.com Image Uploader.exe"
if [ -z "${DISPLAY:-}" ]; then
    xvfb-run -a -s "-screen 0 1024x768x24" mono "$program" "$@"
else
    mono "$program" "$@"
fi
