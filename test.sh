#!/usr/bin/env bash
# Builds everything, starts RabbitMQ (when none runs) and the stand-in terminal server, and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"
port=${TERMINAL_SERVER_PORT:-5099}
token=test-token
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT

dotnet build tests/TerminalService.Sdk.Tests
dotnet build stubs/TerminalServer
dotnet build example

if ! (exec 3<>/dev/tcp/127.0.0.1/5672) 2>/dev/null; then
    pidfile=/tmp/rabbitmq-test.pid
    RABBITMQ_PID_FILE=$pidfile rabbitmq-server > /tmp/rabbitmq-test.log 2>&1 &
    rabbitmqctl wait --timeout 120 "$pidfile"
    pids+=("$(cat "$pidfile")")
fi

dotnet stubs/TerminalServer/bin/Debug/net10.0/TerminalServer.dll --urls "http://127.0.0.1:$port" --Token=$token &
pids+=($!)
for _ in $(seq 60); do
    curl -s "http://127.0.0.1:$port/json/" > /dev/null && break
    sleep 0.5
done

http_proxy="http://127.0.0.1:$port" TERMINAL_SERVER="http://127.0.0.1:$port" TERMINAL_TOKEN=$token \
    dotnet test tests/TerminalService.Sdk.Tests --no-build
