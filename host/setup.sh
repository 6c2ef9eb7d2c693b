#!/usr/bin/env bash
# Installs edge-js for the host and mends the two faults of its Mono support (README, "Start").
set -euo pipefail
cd "$(dirname "$0")/.."
npm install --no-audit --no-fund --nodedir=/usr
release=node_modules/edge-js/build/Release
# Its build stops before compiling MonoEmbedding.exe, without which loading edge-js crashes.
mcs -sdk:4.5 -target:exe -out:$release/MonoEmbedding.exe node_modules/edge-js/src/mono/*.cs node_modules/edge-js/src/common/*.cs
# Property getters of a returned struct must get the unboxed value as `this`.
sed -i 's/mono_runtime_invoke(getMethod, netdata, /mono_runtime_invoke(getMethod, mono_class_is_valuetype(klass) ? mono_object_unbox(netdata) : netdata, /' node_modules/edge-js/src/mono/clrfunc.cpp
make -C node_modules/edge-js/build edge_nativeclr BUILDTYPE=Release
