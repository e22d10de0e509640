#!/bin/bash
# Starts the program as the README says: from its output folder, under a virtual X display :0
# (the display the screen recorder grabs), with the stand-ins of stubs/bin first on the PATH, the
# image search stand-in on 127.0.0.1:8099 and the stand-in camera listed as a video device. The
# program's input (the QtUI stand-in's commands) is this script's standard input.
stubs=$(cd "$(dirname "$0")" && pwd)
export PATH="$stubs/bin:$PATH"
mono "$stubs/SearchServer/bin/Debug/net48/SearchServer.exe" 8099 > /dev/null &
server=$!
trap 'kill $server 2> /dev/null' EXIT
export INTELLISPACE_SEARCH_ADDRESS="http://127.0.0.1:8099/search/getResults"
# The video devices are those of stubs/video4linux: the EyeSIGHT camera's stand-in.
export INTELLISPACE_VIDEO_DEVICES="$stubs/video4linux"
cd "$stubs/../001_TELVARENIntelliSpaceQt/bin/Debug/net48" || exit 1
xvfb-run -n 0 -s "-screen 0 1280x800x24" mono IntelliSpaceQt.exe
