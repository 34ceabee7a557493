#!/usr/bin/env bash
# Builds the solution and runs every test under Mono (see README.md).
set -eu
cd "$(dirname "$0")/.."
dotnet build NX.sln -nologo -v q
export PATH="$PATH:$PWD/stubs/tools"
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mono "$runner" tests/bin/Debug/net48/NX.Tests.dll -parallel none -noshadow "$@"
