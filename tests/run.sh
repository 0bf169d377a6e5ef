#!/usr/bin/env bash
# Builds and runs all the tests. The tests start the stand-in service themselves; this script
# installs where missing and starts on 127.0.0.1 the FTP server (port 2121) and the SFTP server
# (port 2222) of the FTP tests, each with the user fileexport and the password secret and a
# temporary root of its own, and stops both at the end.
set -euo pipefail
cd "$(dirname "$0")/.."
if [ ! -x /usr/sbin/sshd ] || ! /usr/bin/python3 -c 'import pyftpdlib' 2>/dev/null; then
	export DEBIAN_FRONTEND=noninteractive
	apt-get update -q && apt-get install -yq python3-pyftpdlib openssh-server
fi
root=$(mktemp -d)
chmod 755 "$root"
mkdir -p "$root/ftp/out" "$root/sftp/out" /run/sshd
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -w -d "$root/ftp" -u fileexport -P secret >"$root/ftp.log" 2>&1 &
echo $! >"$root/ftp.pid"
id fileexport >/dev/null 2>&1 || useradd -M -s /bin/sh fileexport
usermod -d "$root/sftp" fileexport
chown -R fileexport "$root/sftp"
echo fileexport:secret | chpasswd
ssh-keygen -q -t ed25519 -N '' -f "$root/host_key"
/usr/sbin/sshd -f /dev/null -h "$root/host_key" -p 2222 -o ListenAddress=127.0.0.1 -o PasswordAuthentication=yes \
	-o UsePAM=no -o "Subsystem=sftp internal-sftp" -o PidFile="$root/sshd.pid"
trap 'kill $(cat "$root/ftp.pid" "$root/sshd.pid"); rm -rf "$root"' EXIT
FTP_ROOT="$root/ftp" SFTP_ROOT="$root/sftp" dotnet test tests/FileExport.Tests
