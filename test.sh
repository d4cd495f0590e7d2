#!/usr/bin/env bash
# Installs what a new machine lacks (Mono), builds everything and runs the tests under Mono.
set -eu
cd "$(dirname "$0")"
if ! command -v mono >/dev/null 2>&1; then
    apt-get update -qq
    apt-get install -y --no-install-recommends mono-devel
fi
dotnet build tests/Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/Tests.dll -noappdomain
