#!/bin/bash
# Starts ValnoTro from the TWAIN host example, run as: xvfb-run -a examples/TwainHost/start.sh
# It prepares, in the working folder (VALNOTRO_RUN, default ./valnotro-run), the data folder the
# installer would make ("\VSP" and VSP/Twain.INI), the scanner's plate folder (VSP_SCANNER_FOLDER,
# default plates/: drop 16-bit binary PGM files there to scan) and the folder the host saves to.
set -e
host="$(cd "$(dirname "$0")" && pwd)/bin/Debug/net48/TwainHost.exe"
run="${VALNOTRO_RUN:-$PWD/valnotro-run}"
mkdir -p "$run/VSP" "$run/plates" "$run/scans"
# The panel makes "\VSP" (CommonDocuments\VSP, CommonDocuments being empty under Mono) its current
# folder: a link to the run folder itself keeps the current folder, and the relative log path, here.
[ -L "$run/\\VSP" ] || ln -s . "$run/\\VSP"
[ -f "$run/VSP/Twain.INI" ] || printf '[Log]\nLevel=3\n[BASIC]\nACQUIRE TYPE=1\n[SCANNER]\nTIMEOUT=10\n' > "$run/VSP/Twain.INI"
export VSP_SCANNER_FOLDER="${VSP_SCANNER_FOLDER:-$run/plates}"
cd "$run"
exec mono "$host" "$run/scans"
