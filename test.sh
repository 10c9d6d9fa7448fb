#!/usr/bin/env bash
# Builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build GestioHospitalaria.slnx
dotnet test GestioHospitalaria.slnx --no-build
