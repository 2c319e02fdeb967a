#!/usr/bin/env bash
# Starts Dovecot as a POP3 server on 127.0.0.1:PORT, with its files in the folder DIR, for the
# mailbox "test" with the password "secret", holding the given message files in their order.
# Run again with the same DIR while it runs, it only fills the mailbox anew.
# Stop it with: kill $(cat DIR/run/master.pid)
# usage: scripts/dovecot.sh DIR PORT [MESSAGE_FILE...]
set -e
mkdir -p "$1"
dir=$(cd "$1" && pwd)
port=$2
shift 2
maildir=$dir/home/test/Maildir
rm -rf "$maildir"
mkdir -p "$maildir/new" "$maildir/cur" "$maildir/tmp" "$dir/run"
label=1000000000
for file in "$@"; do
	label=$((label + 1))
	# a message is stored with CRLF line ends
	sed 's/\r$//; s/$/\r/' "$file" > "$maildir/new/$label.P$$.localhost"
done
chown -R dovecot:dovecot "$dir/home"
if [ -f "$dir/run/master.pid" ] && kill -0 "$(cat "$dir/run/master.pid")" 2>/dev/null; then
	exit 0
fi
echo 'test:{PLAIN}secret' > "$dir/passwd"
cat > "$dir/dovecot.conf" <<CONF
protocols = pop3
listen = 127.0.0.1
base_dir = $dir/run
state_dir = $dir/run
log_path = $dir/dovecot.log
ssl = no
disable_plaintext_auth = no
first_valid_uid = 1
passdb {
  driver = passwd-file
  args = scheme=PLAIN username_format=%u $dir/passwd
}
userdb {
  driver = static
  args = uid=dovecot gid=dovecot home=$dir/home/%u
}
mail_location = maildir:~/Maildir
service pop3-login {
  inet_listener pop3 {
    port = $port
  }
  chroot =
}
service anvil {
  chroot =
}
CONF
dovecot -c "$dir/dovecot.conf"
for try in $(seq 50); do
	if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
		exit 0
	fi
	sleep 0.1
done
echo "dovecot did not listen on port $port: see $dir/dovecot.log" >&2
exit 1
