#!/usr/bin/env bash
# Builds everything, makes a fresh test database in each test project's output folder from the
# program's schema-and-seed script and the tests' own rows, runs the tests and prints the totals.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build GestioHospitalaria.slnx
log=$(mktemp)
status=0
for project in GestioHospitalaria.Tests/GestioHospitalaria.Tests GestioHospitalaria.Integracio.Test/GestioHospitalaria.Integracio.Test; do
  out=$(dirname "$project")/bin/Debug/net48
  rm -f "$out"/BD_GestioHospitalaria.db*
  cat GestioHospitalaria/App_Data/BD_GestioHospitalaria.sql GestioHospitalaria.Tests/TestData.sql | sqlite3 "$out/BD_GestioHospitalaria.db" > /dev/null
  cp GestioHospitalaria/bin/SQLite.Interop.dll "$out/"
  dotnet test "$project.csproj" --no-build | tee -a "$log" || status=1
done
passed=$(grep -o 'Passed: *[0-9]*' "$log" | awk '{s += $2} END {print s + 0}')
failed=$(grep -o 'Failed: *[0-9]*' "$log" | awk '{s += $2} END {print s + 0}')
rm -f "$log"
echo "$passed passed, $failed failed"
exit $status
