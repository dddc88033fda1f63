#!/bin/bash
# Serves a site folder with Mono's fastcgi-mono-server4 behind nginx, in the foreground; stopping
# this script stops both. Usage: start.sh [site folder, default src] [port, default 8080]
site=$(cd "${1:-src}" && pwd) || exit 1
port=${2:-8080}
conf=$(mktemp -d)
cat > "$conf/nginx.conf" <<CONF
daemon off;
pid $conf/nginx.pid;
error_log $conf/error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $site;
        # IIS hides these folders; Mono would serve them as plain files.
        location ~* ^/(bin|App_Data)(/|$) { return 404; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$((port + 1));
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) &
mono=$!
nginx -e "$conf/error.log" -c "$conf/nginx.conf" &
web=$!
trap 'kill $mono $web 2>/dev/null; wait; rm -rf "$conf"' EXIT
trap 'exit 0' INT TERM
echo "Serving $site at http://127.0.0.1:$port/"
wait -n
