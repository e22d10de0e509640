#!/bin/bash
# Starts the program as the README says: from its output folder, under a virtual X display :0
# (the display the screen recorder grabs), with the stand-ins of stubs/bin first on the PATH.
# The program's input (the QtUI stand-in's commands) is this script's standard input.
stubs=$(cd "$(dirname "$0")" && pwd)
export PATH="$stubs/bin:$PATH"
cd "$stubs/../001_TELVARENIntelliSpaceQt/bin/Debug/net48" || exit 1
exec xvfb-run -n 0 -s "-screen 0 1280x800x24" mono IntelliSpaceQt.exe
