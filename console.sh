#!/usr/bin/env bash
# Starts the console (the stand-in for mmc.exe) with every snap-in built into out/.
# Usage: ./console.sh [console file]   (under Xvfb: xvfb-run -a ./console.sh)
set -euo pipefail
cd "$(dirname "$0")"
[ -f out/mmc.exe ] || dotnet build DalroTo.sln
export MONO_CONFIG="$PWD/out/mono.config"
exec mono out/mmc.exe "$@"
