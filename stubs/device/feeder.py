#!/usr/bin/env python3
"""Device stand-in, not part of the program: plays the vehicle terminal on a serial line.
Sends one $GPRMC fix a second (status A, speed in knots, course) from a track file, looping (the first two
numbers of each line are lat and lon: "lat lon" lines or the program's .ttn/.ttm files; '#' lines skipped);
sends $AGSMS,type_part_total_body messages from a file of "<second> <text>" lines (seconds after the program
first writes, i.e. sends its check request on opening the port) and from stdin; prints what the program writes.
It does not answer the device check.
Usage: feeder.py <port link, e.g. /dev/ttyUSB9> <track> [messages]"""
import math, os, select, signal, sys, time, tty


def sentence(body):
	check = 0
	for c in body.encode('cp1251'):
		check ^= c
	return ('$%s*%02X\r\n' % (body, check)).encode('cp1251')


def ddmm(value, width):
	minutes = round(abs(value) * 60, 4)
	return '%0*d%07.4f' % (width, minutes // 60, minutes % 60)


def gprmc(lat, lon, knots, course, now):
	return sentence('GPRMC,%s,A,%s,%s,%s,%s,%.1f,%.1f,%s,,,A' % (time.strftime('%H%M%S', now) + '.00',
		ddmm(lat, 2), 'N' if lat >= 0 else 'S', ddmm(lon, 3), 'E' if lon >= 0 else 'W', knots, course,
		time.strftime('%d%m%y', now)))


def leg(a, b):
	"""Metres and initial bearing in degrees from a to b (sphere of the mean Earth radius)."""
	f1, f2, dl = math.radians(a[0]), math.radians(b[0]), math.radians(b[1] - a[1])
	h = math.sin((f2 - f1) / 2) ** 2 + math.cos(f1) * math.cos(f2) * math.sin(dl / 2) ** 2
	y, x = math.sin(dl) * math.cos(f2), math.cos(f1) * math.sin(f2) - math.sin(f1) * math.cos(f2) * math.cos(dl)
	return 2 * 6371008.8 * math.asin(math.sqrt(h)), math.degrees(math.atan2(y, x)) % 360


def numbers(line):
	values = []
	if line.startswith('#'):
		return values
	for token in line.replace(';', ' ').replace(',', ' ').split():
		try:
			values.append(float(token))
		except ValueError:
			pass
	return values


def main():
	link, track = sys.argv[1], [p[:2] for p in map(numbers, open(sys.argv[2], encoding='utf-8')) if len(p) >= 2]
	messages = []
	if len(sys.argv) > 3:
		for line in open(sys.argv[3], encoding='utf-8'):
			if line.strip() and not line.startswith('#'):
				second, text = line.rstrip('\r\n').split(' ', 1)
				messages.append((float(second), text))
	# The program opens the slave end under the link; while it has it closed the master reports a hang-up,
	# and nothing is sent then, so no stale fixes wait in the line for the next open.
	signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
	fd, slave = os.openpty()
	tty.setraw(slave)
	if os.path.islink(link):
		os.remove(link)
	os.symlink(os.ttyname(slave), link)
	os.close(slave)
	print('device on', link, '->', os.readlink(link), flush=True)
	line_state = select.poll()
	line_state.register(fd, select.POLLIN)
	stdin = [sys.stdin] if sys.stdin.isatty() else []
	start, tick, i = None, time.time(), 0
	try:
		while True:
			events = dict(line_state.poll(max(0, min(tick - time.time(), 0.2)) * 1000))
			opened = not events.get(fd, 0) & select.POLLHUP
			if events.get(fd, 0) & select.POLLIN:
				start = start or time.time()
				print('program wrote:', repr(os.read(fd, 4096).decode('cp1251')), flush=True)
			if time.time() >= tick:
				a, b = track[i % len(track)], track[(i + 1) % len(track)]
				metres, course = leg(a, b)
				if opened:
					os.write(fd, gprmc(a[0], a[1], metres / 1852 * 3600, course, time.gmtime()))
				i, tick = i + 1, tick + 1
			while opened and messages and start and time.time() - start >= messages[0][0]:
				os.write(fd, sentence('AGSMS,' + messages.pop(0)[1]))
			if stdin and select.select(stdin, [], [], 0)[0]:
				text = sys.stdin.readline().strip()
				if text and opened:
					os.write(fd, sentence('AGSMS,' + text))
			if not opened:
				time.sleep(0.2)
	except KeyboardInterrupt:
		pass
	finally:
		os.remove(link)


if __name__ == '__main__':
	main()
