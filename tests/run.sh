#!/bin/sh
# Builds setup.exe and runs it as a user would, each run under Xvfb in a fresh TMPDIR.
cd "$(dirname "$0")/.." || exit 1
export T="$(mktemp -d)"; trap 'rm -rf "$T"' EXIT
stubs="$PWD/stubs:$PATH" pass=0 fail=0
dotnet build -o bin >/dev/null && dotnet build -o "$T/nopkg" -p:PayloadMsi="$T/none.msi" >/dev/null || exit 1
check() { if eval "$2"; then pass=$((pass+1)); else fail=$((fail+1)); echo "FAIL: $1"; fi; }
# run BOX PATH EXE ARGS...: where BOX is "box", waits for the message box and closes it.
run() {
  rm -rf "$T/tmp" "$T/box"; mkdir "$T/tmp"; B=$1 P=$2; shift 2
  TMPDIR="$T/tmp" PATH="$P" B=$B timeout 60 xvfb-run -a sh -c 'mono "$@" & [ $B != box ] ||
    { timeout 30 xdotool search --sync --name "Dravolia Tally Setup" >"$T/box" && xdotool key Return; }; wait $!' _ "$@"
  rc=$?
}
left='[ -z "$(ls "$T/tmp")" ]'

run - "$stubs" bin/setup.exe /qn /l*v "$T/log" PROP=1
check "install exits 0" '[ $rc = 0 ]'
check "install log" 'grep -qxF "/i $T/tmp/dravolia-tally_1.8.2_x86_64.msi /qn /l*v $T/log PROP=1 size=$(wc -c <stubs/payload.msi)" "$T/log"'
check "install leaves no package" "$left"
run - "$stubs" bin/setup.exe /qn /l*v "$T/no/log"
check "msiexec failing: its code, no box" '[ $rc -gt 1 -a $rc -lt 124 ]'

run box "$PATH" bin/setup.exe /qn
check "msiexec missing: box, exit 1" '[ -s "$T/box" -a $rc = 1 ]'
check "msiexec missing leaves no package" "$left"

run box "$stubs" "$T/nopkg/setup.exe" /l*v "$T/log2"
check "no package: box, exit 1, no msiexec" '[ -s "$T/box" -a $rc = 1 -a ! -e "$T/log2" ]'

echo "$pass passed, $fail failed"
[ $fail = 0 ]
