#!/usr/bin/env bash
# Builds every project and runs every test (see README.md).
set -eu
cd "$(dirname "$0")"
dotnet build CytaVia.slnx

# Two 001 tests name c:\Projects\TestAssemblies\; under Mono that is a name in the output folder.
out=001_DependencyLibraryTest/bin/Debug/net48
mkdir -p "$out/"'c:\Projects\TestAssemblies\'
cp 001_DependencyLibrary/bin/Debug/net48/DependencyParse.Library.dll "$out/"'c:\Projects\TestAssemblies\Reservation.Business.dll'
dotnet test --no-build 001_DependencyLibraryTest/DependencyLibraryTest.csproj
