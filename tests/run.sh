#!/bin/bash
# Starts a copy of the site for each set of settings with start.sh, checks its answers with curl,
# and ends on the line "N passed, N failed".
cd "$(dirname "$0")/.." || exit 1
passed=0
failed=0
server=

# start KEY=VALUE...: a fresh copy of src/ with the test pages and these settings; "-" drops a key.
start()
{
    stop
    site=$(mktemp -d)
    cp -r src/. tests/*.aspx "$site"
    rm -rf "$site/App_Data"
    for setting in "$@"
    do
        key=${setting%%=*}
        value=${setting#*=}
        if [ "$value" = - ]
        then
            sed -i "/key=\"$key\"/d" "$site/Web.config"
        else
            sed -i "s|key=\"$key\" value=\"[^\"]*\"|key=\"$key\" value=\"$value\"|" "$site/Web.config"
        fi
    done
    port=$(python3 -c 'import socket
while True:
    a, b = socket.socket(), socket.socket()
    a.bind(("127.0.0.1", 0)); port = a.getsockname()[1]
    try: b.bind(("127.0.0.1", port + 1)); break
    except OSError: pass
print(port)')
    bash start.sh "$site" "$port" > "$site.log" 2>&1 &
    server=$!
    url=http://127.0.0.1:$port
    log=$site/App_Data/error.log
    # count.aspx needs no session and raises no error, so waiting on it leaves the log and the
    # register as start-up made them.
    for i in $(seq 120)
    do
        curl -sf -o /dev/null "$url/count.aspx" && return
        sleep 0.5
    done
    echo "site did not start:"; cat "$site.log"
}

stop()
{
    if [ -n "$server" ]
    then
        kill "$server"
        wait "$server"
        rm -rf "$site" "$site.log"
        server=
    fi
}

# check NAME COMMAND...: one case passes when the command succeeds.
check()
{
    local name=$1
    shift
    if "$@"
    then
        passed=$((passed + 1)); echo "ok - $name"
    else
        failed=$((failed + 1)); echo "FAILED - $name"
    fi
}

forced_flags()
{
    local headers
    headers=$(curl -si "$url/sessions.aspx" | tr -d '\r')
    grep -qx 'X-Frame-Options: sameorigin' <<< "$headers" &&
        grep -qx 'Set-Cookie: ASP.NET_SessionId=[^;]*; path=/app; secure; HttpOnly' <<< "$headers" &&
        grep -qx 'Set-Cookie: own=1; path=/app; secure; HttpOnly' <<< "$headers"
}
start IsForceSSL=true CookiePath=/app
check "start-up applies CookiePath and IsForceSSL to every cookie, with X-Frame-Options" forced_flags

plain_flags()
{
    local headers
    headers=$(curl -si "$url/sessions.aspx" | tr -d '\r')
    grep -qx 'Set-Cookie: ASP.NET_SessionId=[^;]*; path=/' <<< "$headers" &&
        grep -qx 'Set-Cookie: own=1; path=/' <<< "$headers"
}
session_register()
{
    local jar=$site/jar
    local before=$(curl -s "$url/count.aspx")
    curl -s -c "$jar" -b "$jar" -o /dev/null "$url/sessions.aspx"
    local started=$(curl -s "$url/count.aspx")
    curl -s -c "$jar" -b "$jar" -o /dev/null "$url/sessions.aspx"
    local again=$(curl -s "$url/count.aspx")
    curl -s -c "$jar" -b "$jar" -o /dev/null "$url/sessions.aspx?end"
    local ended=$(curl -s "$url/count.aspx")
    [ "$started" = $((before + 1)) ] && [ "$again" = "$started" ] && [ "$ended" = "$before" ]
}
error_page()
{
    local page
    page=$(curl -s "$url/error/default.aspx?type=file_upload_size&from=%2fup.aspx%3fa%3d1%26b%3d2")
    grep -q 'larger than the site accepts' <<< "$page" && grep -qF '/up.aspx?a=1&amp;b=2' <<< "$page" || return 1
    page=$(curl -s "$url/error/default.aspx")
    grep -q 'An error occurred' <<< "$page" && ! grep -qE 'larger than|Where:' <<< "$page"
}
start IsForceSSL=false CookiePath=-
check "without IsForceSSL or CookiePath the cookies keep path=/ and no secure flag" plain_flags
check "the register counts a session from its start to its end" session_register
check "the error page shows the upload notice and the encoded path only when asked" error_page

startup_failure()
{
    head -1 "$log" | grep -qE '^[0-9-]+ [0-9:]+Z$' && grep -q 'System.FormatException' "$log" &&
        [ "$(curl -s -o /dev/null -w '%{http_code}' "$url/sessions.aspx")" = 200 ]
}
start IsDebug=maybe
check "a setting that is not a bool is logged without a URL and the site goes on" startup_failure

unknown_page()
{
    local headers
    headers=$(curl -si "$url/missing.aspx?a=1&b=2" | tr -d '\r')
    grep -q '^HTTP/1.1 302' <<< "$headers" && grep -qx 'Location: /site/error/default.aspx' <<< "$headers" &&
        grep -qE "Z $url/missing\\.aspx\\?a=1&b=2\$" "$log"
}
oversized_upload()
{
    local before=$(cat "$log" 2>/dev/null | wc -c)
    local headers
    headers=$(curl -si "$url/throw.aspx?x=1" | tr -d '\r')
    grep -q '^HTTP/1.1 302' <<< "$headers" &&
        grep -qx 'Location: /site/error/default.aspx?from=%2fthrow.aspx%3fx%3d1&type=file_upload_size' <<< "$headers" &&
        [ "$(cat "$log" 2>/dev/null | wc -c)" = "$before" ]
}
start IsDebug=false SiteURL=/site/
check "an unhandled error is logged and redirected to the error page under SiteURL" unknown_page
check "an oversized upload is sent to the error page with its path and type, unlogged" oversized_upload

debug_mode()
{
    local headers
    headers=$(curl -si "$url/missing.aspx" | tr -d '\r')
    grep -q '^HTTP/1.1 404' <<< "$headers" && ! grep -q '^Location:' <<< "$headers" && [ ! -e "$log" ]
}
start IsDebug=true
check "in debug mode an error keeps ASP.NET's own answer and is not logged" debug_mode
stop

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
