#!/bin/bash
# Builds everything that builds here and runs every test: the native libraries (CMake) with the
# calibration tests (ctest), TORVARIA, the stand-ins, part 001 and the TWAIN host example, then
# part 001's tests under Mono and Xvfb (dotnet test).
set -euo pipefail
cd "$(dirname "$0")"
cmake -S . -B build/native -DCMAKE_BUILD_TYPE=Release
cmake --build build/native -j2
ctest --test-dir build/native --output-on-failure
dotnet build 002_TORVARIA/src/TORVARIA.csproj
dotnet build examples/TwainHost/TwainHost.csproj
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test 001_ValnoTro/tests/ValnoTro.Tests/ValnoTro.Tests.csproj
