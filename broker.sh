#!/usr/bin/env bash
# Installs RabbitMQ with its management plugin when missing, starts it unless it runs, and waits for its API.
set -euo pipefail
if ! command -v rabbitmq-server >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y rabbitmq-server curl
fi
rabbitmq-plugins enable --offline rabbitmq_management >/dev/null
rabbitmqctl -q status >/dev/null 2>&1 || rabbitmq-server -detached
for i in $(seq 60); do
    rabbitmqctl -q await_startup >/dev/null 2>&1 && curl -fsu guest:guest http://localhost:15672/api/overview >/dev/null && exit 0
    sleep 1
done
echo "RabbitMQ management API did not answer" >&2
exit 1
