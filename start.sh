#!/usr/bin/env bash
# Starts the program as a user runs it here: builds, starts the SQL Server stand-in (databases in
# ./data) and the licence-server, KYY cloud and update-server stand-ins, then runs the program under Mono (under Xvfb when there
# is no display); they stop when the last copy of the program ends.
set -e
cd "$(dirname "$0")"
dotnet build GarvoDex.sln -v q -nologo
mkdir -p data && touch data/GarvoDex.db
stubs/SqlServerStandIn/start.sh 14330 "$PWD/data" $$
mono stubs/LicenceServer/bin/Debug/net48/LicenceServer.exe 14331 $$ >/dev/null 2>&1 &
mono stubs/KyyServer/bin/Debug/net48/KyyServer.exe 14332 "$(sed -n 's/.*key="KYYAppKey" value="\([^"]*\)".*/\1/p' GarvoDex.BillingAssistant/App.config)" $$ >/dev/null 2>&1 &
mono stubs/UpdateServer/bin/Debug/net48/UpdateServer.exe 14333 4.8.0.3046 $$ >/dev/null 2>&1 &
export MONO_IOMAP=all
exe=GarvoDex.BillingAssistant/bin/Debug/net48/GarvoDex.BillingAssistant.exe
if [ -z "${DISPLAY:-}" ]; then
  n=99; while [ -e /tmp/.X11-unix/X$n ]; do n=$((n - 1)); done
  Xvfb :$n -screen 0 1280x1024x24 >/dev/null 2>&1 & trap "kill $!" EXIT
  export DISPLAY=:$n; sleep 1
fi
mono "$exe" || true
# 更换账套 and the updater start the program again: the stand-ins (children of this script) stay while a copy runs.
while pgrep -f 'GarvoDex.BillingAssistant.exe|Updater.exe' >/dev/null; do sleep 2; done
