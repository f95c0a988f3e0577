#!/usr/bin/env bash
# Starts the console (the stand-in for mmc.exe) with every snap-in built into out/.
# Usage: ./console.sh [console file]   (under Xvfb: xvfb-run -a ./console.sh)
set -euo pipefail
cd "$(dirname "$0")"
[ -f out/mmc.exe ] || dotnet build DalroTo.sln
export MONO_CONFIG="$PWD/out/mono.config"
# The web browser stand-in (stubs/browser), under the address of 003's documentation link.
link="out/browser/$(sed -n 's|.*name="LINK_DocuHAClient".*<value>\(.*\)</value>.*|\1|p' 003_DalroTo/src/DalroTo/FailOver/MMC/Resources.resx)"
mkdir -p "$(dirname "$link")" && ln -sf "$PWD/stubs/browser/browser" "$link"
export PATH="$PWD/out/browser:$PATH"
exec mono out/mmc.exe "$@"
