#!/usr/bin/env bash
# Starts the loader under Mono, linked over a virtual serial link (/dev/ttyUSB90) to the
# instrument's stand-in in stubs/. Options /DE, /LOG and /NOEN go to the loader; /REFUSE makes
# the stand-in refuse rewriting. The stand-in saves what GO writes as main.bin and sub.bin in
# $TARGET_OUTPUT (default /tmp/gxforce-target). Everything started stops when the loader exits.
set -eu
root=$(cd "$(dirname "$0")" && pwd)
out=${TARGET_OUTPUT:-/tmp/gxforce-target}
model=$(sed -n '/"MODEL_NAME"/{n;s/.*>\(.*\)<.*/\1/p}' "$root/GXForceProgramLoader/Properties/Settings.settings")
loader_args=()
target_args=()
for arg in "$@"; do
    if [ "${arg^^}" = /REFUSE ]; then target_args+=("$arg"); else loader_args+=("$arg"); fi
done

gcc -shared -fPIC -o "$root/stubs/libptyioctl.so" "$root/stubs/ptyioctl.c" -ldl
dotnet build "$root/GXForceProgramLoader.sln" -nologo -v q
mkdir -p "$out"
rm -f "$out/target.pty"
socat pty,raw,echo=0,link=/dev/ttyUSB90 pty,raw,echo=0,link="$out/target.pty" &
socat_pid=$!
trap 'kill ${target_pid:-} $socat_pid 2>/dev/null' EXIT
while [ ! -e "$out/target.pty" ]; do sleep 0.1; done
mono "$root/stubs/TargetStandIn/bin/Debug/net48/TargetStandIn.exe" "$out/target.pty" "$model" "$out" "${target_args[@]}" &
target_pid=$!

cd "$root/GXForceProgramLoader/bin/Debug/net48"
LD_PRELOAD="$root/stubs/libptyioctl.so" MONO_IOMAP=all mono GXForceProgramLoader.exe "${loader_args[@]}"
