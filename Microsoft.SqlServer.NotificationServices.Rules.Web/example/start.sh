#!/bin/sh
# Serves this example with Mono's ASP.NET (fastcgi-mono-server4) behind nginx, both on 127.0.0.1;
# Ctrl-C stops both. Build first: `dotnet build` fills bin/.
cd "$(dirname "$0")" && site=$(pwd) && run=$(mktemp -d)
cat > "$run/nginx.conf" <<EOF
pid $run/nginx.pid;
error_log stderr;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:8080;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_index Default.aspx;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
EOF
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 & mono=$!
nginx -p "$run" -c "$run/nginx.conf" -g "daemon off;" & web=$!
trap 'kill $mono $web 2>/dev/null; rm -rf "$run"' INT TERM
echo "Serving http://127.0.0.1:8080/ (Ctrl-C stops)"
wait
