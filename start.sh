#!/usr/bin/env bash
# Starts the program here: builds it, lays the phone's stand-in registry (stubs/) once into .phone/,
# which is kept so that the next start shows what Apply wrote (rm -rf .phone starts afresh), and
# runs the program under Mono.
set -e
cd "$(dirname "$0")"
dotnet build src -v q -nologo
export HOME=$PWD/.phone MONO_REGISTRY_PATH=$PWD/.phone/registry MONO_IOMAP=all
if [ ! -d .phone ]; then
    mkdir .phone
    mcs -out:.phone/PhoneRegistry.exe stubs/PhoneRegistry.cs
    mono .phone/PhoneRegistry.exe
fi
exec mono src/bin/Debug/net48/CHome_Tweaker.exe
