#!/usr/bin/env bash
# Builds the solution and runs every test under Mono (see README.md).
set -eu
cd "$(dirname "$0")/.."
# Native stand-ins (PRJECT64, advapi32, kernel32) for P/Invoke; Mono finds them through LD_LIBRARY_PATH.
bash stubs/native/build.sh
export LD_LIBRARY_PATH="$PWD/stubs/native/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
dotnet build NX.sln -nologo -v q
export PATH="$PATH:$PWD/stubs/tools"
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mono "$runner" tests/bin/Debug/net48/NX.Tests.dll -parallel none -noshadow "$@"
