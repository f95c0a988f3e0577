#!/usr/bin/env bash
# Builds the solution and runs every test: the net48 tests under Mono, the net10 tests under .NET,
# all under a virtual X display.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build DalroTo.sln -nodeReuse:false
export MONO_CONFIG="$PWD/out/mono.config"
# Mono keeps the local machine's registry (HKLM) here; the tests get an empty one.
export MONO_REGISTRY_PATH="$(mktemp -d)"
# The stand-ins' machine state (the net48 tests set their own; VelvaVel's tests use this one).
export DALROTO_STATE="$(mktemp -d)"
# Mono keeps the user's registry (HKCU) under HOME: the tests get an empty one too, while dotnet
# keeps its own home and packages.
export DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
export HOME="$(mktemp -d)"
xvfb-run -a dotnet test DalroTo.sln --no-build "$@"
