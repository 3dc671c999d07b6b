#!/usr/bin/env bash
# Installs what building, testing and starting need when it is missing: Debian's mono-complete,
# xvfb and xauth (apt-get, as root). The dotnet SDK restores the NuGet packages itself.
set -e
missing=""
for package in mono-complete xvfb xauth; do
  dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
