#!/usr/bin/env bash
# Builds and runs all the tests. The tests start the stand-in service themselves.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet test tests/FileExport.Tests
