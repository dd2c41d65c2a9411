#!/usr/bin/env bash
# Builds everything and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build tests/TerminalService.Sdk.Tests
dotnet test tests/TerminalService.Sdk.Tests --no-build
