#!/usr/bin/env bash
# Builds and starts the example host, under xvfb-run when no display is set.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh
dotnet build examples/AudioDesigner -v q -nologo
program=examples/AudioDesigner/bin/Debug/net48/AudioDesigner.exe
if [ -n "${DISPLAY:-}" ]; then
    exec mono "$program"
fi
exec xvfb-run -a mono "$program"
