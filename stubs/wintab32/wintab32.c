/* WinTab32 stand-in: a plain replacement for the pen tablet's driver      */
/* (WinTab32.dll), which these machines lack. Tablets and pen samples come */
/* from the text file named by WINTAB_STUB (see README.md); packets are    */
/* posted to the window as Mono's X11 driver posts its own messages.       */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <stdlib.h>
#include <X11/Xlib.h>

#define MAX_TABLETS  16
#define MAX_SAMPLES  4096
#define MAX_CONTEXTS 64

typedef struct { int32_t x_size, y_size, pressure; char name[256]; } Tablet;
typedef struct { int32_t event, x, y, pressure; } Sample;

static Tablet  tablets[MAX_TABLETS];
static Sample  samples[MAX_SAMPLES];
static int     open_contexts[MAX_CONTEXTS];
static int n_tablets, n_samples, n_contexts;

/* Read the tablets and pen samples of the WINTAB_STUB file */
static void load(void) {
	char line[512];
	const char *path = getenv("WINTAB_STUB");
	FILE *f = path ? fopen(path, "r") : NULL;
	n_tablets = n_samples = 0;
	if (!f) return;
	while (fgets(line, sizeof line, f)) {
		Tablet *t = &tablets[n_tablets];
		Sample *s = &samples[n_samples];
		int name_at = 0;
		line[strcspn(line, "\r\n")] = 0;
		if (n_tablets < MAX_TABLETS && sscanf(line, "tablet %d %d %d %n",
			&t->x_size, &t->y_size, &t->pressure, &name_at) == 3 && name_at) {
			snprintf(t->name, sizeof t->name, "%s", line + name_at);
			n_tablets++;
		} else if (n_samples < MAX_SAMPLES && sscanf(line, "pen %d %d %d %d",
			&s->event, &s->x, &s->y, &s->pressure) == 4) {
			n_samples++;
		}
	}
	fclose(f);
}

static void put(uint8_t *out, int at, int32_t value) {
	memcpy(out + at, &value, 4);
}

static int32_t axis(uint8_t *out, int32_t max) {
	memset(out, 0, 16);
	put(out, 4, max);
	return 16;
}

int32_t WTInfo(int32_t category, int32_t index, uint8_t *out) {
	load();
	if (category == 1 && index == 4) {
		put(out, 0, n_tablets);
		return 4;
	}
	if (category == 3 && n_tablets > 0) {
		memset(out, 0, 172);
		put(out, 52, 0x7FF0);
		put(out, 96, tablets[0].x_size);
		put(out, 100, tablets[0].y_size);
		put(out, 120, tablets[0].x_size);
		put(out, 124, tablets[0].y_size);
		return 172;
	}
	if (category >= 100 && category - 100 < n_tablets) {
		Tablet *t = &tablets[category - 100];
		switch (index) {
		case 1:  strcpy((char *) out, t->name); return strlen(t->name) + 1;
		case 12: return axis(out, t->x_size);
		case 13: return axis(out, t->y_size);
		case 15: return axis(out, t->pressure);
		}
	}
	return 0;
}

/* Post one WT_PACKET message a pen sample to the window */
static void post(int32_t window, int32_t message, int32_t context) {
	Display *display = XOpenDisplay(NULL);
	if (!display) return;
	Atom post_atom = XInternAtom(display, "_SWF_PostMessageAtom", False);
	for (int k = 0; k < n_samples; k++) {
		XEvent e;
		memset(&e, 0, sizeof e);
		e.xclient.type = ClientMessage;
		e.xclient.window = window;
		e.xclient.message_type = post_atom;
		e.xclient.format = 32;
		e.xclient.data.l[0] = window;
		e.xclient.data.l[1] = message;
		e.xclient.data.l[2] = k + 1;
		e.xclient.data.l[3] = context;
		XSendEvent(display, window, False, 0, &e);
	}
	XFlush(display);
	XCloseDisplay(display);
}

int32_t WTOpen(int32_t window, uint8_t *logctx, int32_t enable) {
	int32_t options, message, device;
	load();
	memcpy(&options, logctx + 40, 4);
	memcpy(&message, logctx + 52, 4);
	memcpy(&device, logctx + 56, 4);
	if (device < 0 || device >= n_tablets || n_contexts == MAX_CONTEXTS) return 0;
	open_contexts[n_contexts] = 1;
	int32_t handle = ++n_contexts;
	if (enable && (options & 0x0004)) post(window, message, handle);
	return handle;
}

static int known(int32_t handle) {
	return handle >= 1 && handle <= n_contexts && open_contexts[handle - 1];
}

int32_t WTPacket(int32_t handle, int32_t serial, uint8_t *packet) {
	load();
	if (!known(handle) || serial < 1 || serial > n_samples) return 0;
	Sample *s = &samples[serial - 1];
	put(packet, 0, s->event << 16);
	put(packet, 4, s->x);
	put(packet, 8, s->y);
	put(packet, 12, s->pressure);
	return 1;
}

/* Packets are posted at open: enabling changes nothing more */
int32_t WTEnable(int32_t handle, int32_t enable) {
	return known(handle);
}

int32_t WTClose(int32_t handle) {
	if (!known(handle)) return 0;
	open_contexts[handle - 1] = 0;
	return 1;
}
