#!/usr/bin/env bash
# Stand-in for the game GTFO (a host, not rebuilt): it puts the sample NETSTATUS log beside it where
# the program looks. On Linux .NET takes the game's Windows folder as one relative folder of that
# literal name (backslashes included) in the working folder, so run this where you start the program.
dir="C:\\Users\\$(id -un)\\AppData\\LocalLow\\10 Chambers Collective\\GTFO"
mkdir -p "$dir"
cp "$(dirname "$0")"/*NICKNAME_NETSTATUS* "$dir/"
