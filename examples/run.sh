#!/usr/bin/env bash
# Builds and runs the example under Mono with the stand-ins (after .ci/setup, as root): a sample server
# registry entry, the sample IIS configuration and the sample rows of the stand-in database.
set -eu
cd "$(dirname "$0")/.."
csharp -e 'var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\QualeVex\Server\NXSample");
k.SetValue("Url", "http://localhost/"); k.SetValue("VirtualName", "nx"); k.SetValue("SiteEntryName", "1");
k.SetValue("EntryID", "SAMPLE0001"); k.Close();'
psql -q -v ON_ERROR_STOP=1 -h localhost -U postgres -f examples/sample.sql
export NX_IIS_APPHOST_CONFIG="$PWD/examples/applicationHost.config"
dotnet build examples/NXExample/NXExample.csproj -nologo -v q
mono examples/NXExample/bin/Debug/net48/NXExample.exe "$@"
