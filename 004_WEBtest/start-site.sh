#!/usr/bin/env bash
# Starts the WEBtest site on 127.0.0.1 at SITE_PORT (site.env): fastcgi-mono-server4 behind nginx.
# EgWebSvr's definition and the shared store are taken from EGHG_SYSDEF and EGHG_STORE.
set -eu
site=$(cd "$(dirname "$0")" && pwd)
. "$site/site.env"
run=$(mktemp -d)
chmod 755 "$run"
sed -e "s|@RUN@|$run|g" -e "s|@SITE@|$site|g" -e "s|@SITE_PORT@|$SITE_PORT|g" -e "s|@FASTCGI_PORT@|$FASTCGI_PORT|g" \
    "$site/nginx.conf" > "$run/nginx.conf"
export EGHG_SYSDEF=${EGHG_SYSDEF:-$site/../003_EgWebSvr/system.def}
# Mono runs the page from a shadow copy, so the native stand-in is found through the library path.
export LD_LIBRARY_PATH=$site/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" &
nginx -p "$run" -c "$run/nginx.conf" &
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 0' TERM INT
echo "WEBtest: http://127.0.0.1:$SITE_PORT/Default"
wait
