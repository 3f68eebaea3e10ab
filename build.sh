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

# The SQL Server stand-in, on a free local port with a fresh database file.
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
mkdir -p .run
rm -f .run/test.db*
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$port" .run/test.db > .run/sqlserver.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until grep -q listening .run/sqlserver.log; do sleep 0.2; kill -0 $server; done
sed -i "s/127\.0\.0\.1,[0-9]*/127.0.0.1,$port/" 002_CytaViaTest/bin/Debug/net48/CytaVia.Test.dll.config
dotnet test --no-build 002_CytaViaTest/CytaViaTest.csproj -- RunConfiguration.DisableAppDomain=true

# The WinForms tests need a display.
xvfb-run -a dotnet test --no-build 003_CytaViaControlsTest/CytaViaControlsTest.csproj -- RunConfiguration.DisableAppDomain=true
