#!/bin/bash
# Builds, serves a copy of web/ with a fresh database on ports 8181 and 9181, runs the tests and
# stops what it started; exits with the test runner's code.
set -e
cd "$(dirname "$0")"
ROOT=$PWD
export RUN=$ROOT/.run/test WEB=$ROOT/.run/test/web PORT=8181 FCGI_PORT=9181
bash start.sh stop
rm -rf "$RUN"
mkdir -p "$RUN"
cp -r web "$WEB"
rm -f "$WEB"/App_Data/*.db
mkdir -p "$WEB/bin"
bash start.sh
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly
export ELDEREL_URL=http://127.0.0.1:$PORT/ ELDEREL_DB=$WEB/App_Data/elderel.db
set +e
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Tests.dll -parallel none
code=$?
bash start.sh stop
exit $code
