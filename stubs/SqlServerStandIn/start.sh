#!/usr/bin/env bash
# Starts the SQL Server stand-in (built beforehand) in the background unless <port> already listens, and waits until it accepts connections.
# Usage: stubs/SqlServerStandIn/start.sh <port> <datafolder> [parentPid]
port=$1; dir=$2
up() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
up && exit 0
mkdir -p "$dir"
nohup mono "$(dirname "$0")/bin/Debug/net48/SqlServerStandIn.exe" "$port" "$dir" $3 </dev/null >>"$dir/SqlServerStandIn.log" 2>&1 &
for _ in $(seq 100); do up && exit 0; sleep 0.1; done
echo "SQL Server stand-in did not start on port $port (see $dir/SqlServerStandIn.log)" >&2
exit 1
