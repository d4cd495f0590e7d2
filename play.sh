#!/usr/bin/env bash
# Builds and starts the game (the example host); commands are read from standard input.
set -eu
cd "$(dirname "$0")"
dotnet build example/Example.csproj -nologo -v q >&2
exec mono example/bin/Debug/Example.exe
