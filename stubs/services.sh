#!/bin/bash
# Starts every loopback service that the program's runs and tests need, and loads the Vault schema into the database
# 'vault'. Idempotent: a second run finds them up and does nothing more than reload the schema (which keeps the data).
# State lives under $SVC (default /tmp/sytefen-svc). Tested on Debian 12 as root, without systemd.
set -euo pipefail
SVC=${SVC:-/tmp/sytefen-svc}; mkdir -p "$SVC"
need=(); for p in mono xvfb-run xdpyinfo xdotool import mariadbd /usr/sbin/sshd; do command -v $p >/dev/null || need+=(1); done
/usr/bin/python3 -c 'import pyftpdlib, aiosmtpd' 2>/dev/null || need+=(1)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libgdiplus xvfb x11-utils xdotool imagemagick \
      mariadb-server openssh-server python3-pyftpdlib python3-aiosmtpd >/dev/null
fi
port_open() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
wait_port() { for _ in $(seq 1 100); do port_open $1 && return 0; sleep 0.2; done; echo "port $1 did not open" >&2; return 1; }

# --- X display :99 -------------------------------------------------------------------------------------------
if ! DISPLAY=:99 xdpyinfo >/dev/null 2>&1; then
  rm -f /tmp/.X99-lock /tmp/.X11-unix/X99
  setsid Xvfb :99 -screen 0 1280x1024x24 -nolisten tcp >"$SVC/xvfb.log" 2>&1 < /dev/null & echo $! >"$SVC/xvfb.pid"
  for _ in $(seq 1 100); do DISPLAY=:99 xdpyinfo >/dev/null 2>&1 && break; sleep 0.1; done
fi

# --- MariaDB 127.0.0.1:3306 -----------------------------------------------------------------------------------
cat > /etc/mysql/mariadb.conf.d/99-sytefen.cnf <<'CNF'
[mariadbd]
# MySql.Data 6.9.x throws on SHOW COLLATION rows with NULL Id (MariaDB >= 10.10)
old_mode=UTF8_IS_UTF8MB3,NO_NULL_COLLATION_IDS
CNF
ping_db() { mariadb-admin --protocol=tcp -h 127.0.0.1 -P 3306 -uroot ping >/dev/null 2>&1; }   # 0 even on "Access denied"
if ! ping_db; then
  rm -f /run/mysqld/mysqld.pid
  setsid service mariadb start >"$SVC/mariadb-start.log" 2>&1 < /dev/null &
  for _ in $(seq 1 120); do ping_db && break; sleep 0.5; done
  ping_db || { echo "mariadb did not start" >&2; exit 1; }
fi
mariadb -uroot <<'SQL'
SET GLOBAL old_mode='UTF8_IS_UTF8MB3,NO_NULL_COLLATION_IDS';
CREATE USER IF NOT EXISTS 'sytefen'@'localhost' IDENTIFIED BY 'sytefen_pw';
CREATE USER IF NOT EXISTS 'sytefen'@'127.0.0.1' IDENTIFIED BY 'sytefen_pw';
GRANT ALL PRIVILEGES ON *.* TO 'sytefen'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO 'sytefen'@'127.0.0.1';
CREATE DATABASE IF NOT EXISTS vault;
SQL
mariadb -uroot vault < "$(dirname "$0")/../lib/VaultDataLayer/schema.sql"

# --- FTP 127.0.0.1:2121 (pyftpdlib), user ftpuser/ftppass, root $SVC/ftproot ----------------------------------
mkdir -p "$SVC/ftproot"
if ! port_open 2121; then
  cat > "$SVC/ftpd.py" <<'PY'
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer
class Handler(FTPHandler):
    passive_ports = range(30000, 30100)
    def ftp_SIZE(self, path):  # Mono's FtpWebRequest sends SIZE before TYPE I; pyftpdlib refuses SIZE in ASCII mode
        saved, self._current_type = self._current_type, 'i'
        try: return super().ftp_SIZE(path)
        finally: self._current_type = saved
auth = DummyAuthorizer(); auth.add_user("ftpuser", "ftppass", sys.argv[1], perm="elradfmwMT")
auth.add_user("sftpuser", "sftppass", sys.argv[1], perm="elradfmwMT")  # the SFTP account, which FTP serves as well
Handler.authorizer = auth
FTPServer(("127.0.0.1", int(sys.argv[2])), Handler).serve_forever()
PY
  setsid /usr/bin/python3 "$SVC/ftpd.py" "$SVC/ftproot" 2121 >"$SVC/ftpd.log" 2>&1 < /dev/null & echo $! >"$SVC/ftpd.pid"
  wait_port 2121
fi
# the same server on FTP's own port, for the jobs that delete by FTP on a host they read by SFTP
if ! port_open 21; then
  setsid /usr/bin/python3 "$SVC/ftpd.py" "$SVC/ftproot" 21 >"$SVC/ftpd21.log" 2>&1 < /dev/null &
  wait_port 21
fi

# --- SFTP 127.0.0.1:22 (the code's SftpClient(host, user, password) uses port 22) (OpenSSH, internal-sftp), user sftpuser/sftppass -------------------------------------
if ! port_open 22; then
  id sftpuser >/dev/null 2>&1 || useradd -m -s /bin/bash sftpuser
  echo 'sftpuser:sftppass' | chpasswd
  mkdir -p /run/sshd                                   # privilege separation dir, gone after a reboot
  [ -f "$SVC/ssh_host_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$SVC/ssh_host_ed25519"
  cat > "$SVC/sshd_config" <<CFG
Port 22
ListenAddress 127.0.0.1
HostKey $SVC/ssh_host_ed25519
PidFile $SVC/sshd.pid
UsePAM no
PasswordAuthentication yes
KbdInteractiveAuthentication no
PermitRootLogin no
AllowUsers sftpuser
Subsystem sftp internal-sftp
CFG
  setsid /usr/sbin/sshd -D -e -f "$SVC/sshd_config" >"$SVC/sshd.log" 2>&1 < /dev/null &
  wait_port 22
fi

# --- SMTP sink 127.0.0.1:25 -> Maildir $SVC/mail/new/ -------------------------------------------------------
if ! port_open 25; then
  setsid /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$SVC/mail" >"$SVC/smtpd.log" 2>&1 < /dev/null &
  echo $! >"$SVC/smtpd.pid"
  wait_port 25
fi
echo "services up: DISPLAY=:99 mariadb:3306 (vault) ftp:2121,21 sftp:22 smtp:25 (state in $SVC)"
