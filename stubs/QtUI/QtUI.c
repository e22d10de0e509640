/*
 * Stand-in for the program's native Qt UI library (QtUI), which is not shipped with the project.
 * It exports the functions the C# side calls through DllImport("QtUI"), with their signatures.
 *
 * Drawing is real, on cairo and gdk-pixbuf: buffers are cairo image surfaces, paths are recorded
 * and drawn on a context, images are decoded and encoded. The window is a 1280x800 "screen"
 * surface: each drawing pass clears it to the page colour and background style and shows the
 * element buffers given to QDrawCanvas; the live ink is painted on it directly. As a window shows
 * on its display, what is painted is also shown on the X display named by $DISPLAY, in a window of
 * the screen's size, once Start() has shown it.
 *
 * Input is text on standard input, one command a line, read while Start() runs a GLib main loop:
 *   down|move|up X Y, button N, page N, menu N, color A R G B,
 *   text X Y SIZE FAMILY BOLD ITALIC UNDERLINE WORDS..., file [PATH], dialog ID ACCEPTED RESULT ARG,
 *   cloud KEYWORD, pick URL, stamp PATH, widget [trash|cloud] X Y, wait MS, snap FILE.png, quit
 * What a person would see is printed on standard output as lines starting with "qtui:".
 */
#include <cairo.h>
#include <cairo-xlib.h>
#include <gdk-pixbuf/gdk-pixbuf.h>
#include <glib.h>
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SCREEN_W 1280
#define SCREEN_H 800
#define RULING 40

/* ---- callbacks registered by the C# side ---- */
typedef void (*PointerCB)(int id, int type, double x, double y);
typedef void (*IntCB)(int value);
typedef void (*StringCB)(const char *text);
typedef void (*VoidCB)(void);
typedef void (*QuadIntCB)(int a, int b, int c, int d);
typedef void (*TextCB)(const char *text, double x, double y, int pointSize, const char *family,
                       int bold, int italic, int underline);

static PointerCB pointer_cb, widget_moved_cb;
static IntCB button_cb, page_cb, context_item_cb;
static StringCB cloud_search_cb, cloud_pick_cb, stamp_cb, filename_cb;
static VoidCB exiting_cb;
static QuadIntCB color_cb, dialog_cb;
static TextCB text_cb;

void SetPointerCallback(PointerCB f) { pointer_cb = f; }
void SetWidgetMovedCallback(PointerCB f) { widget_moved_cb = f; }
void SetButtonClickedCallback(IntCB f) { button_cb = f; }
void SetPageSelectedCallback(IntCB f) { page_cb = f; }
void SetContextItemSelectedCallback(IntCB f) { context_item_cb = f; }
void SetCloudSearchRequestedCallback(StringCB f) { cloud_search_cb = f; }
void SetCloudImagePickedCallback(StringCB f) { cloud_pick_cb = f; }
void SetStampPickedCallback(StringCB f) { stamp_cb = f; }
void SetFilenamePickedCallback(StringCB f) { filename_cb = f; }
void SetExitingCallback(VoidCB f) { exiting_cb = f; }
void SetColorChangedCallback(QuadIntCB f) { color_cb = f; }
void SetDialogClosedCallback(QuadIntCB f) { dialog_cb = f; }
void SetTextEditFinishedCallback(TextCB f) { text_cb = f; }

static void say(const char *fmt, ...)
{
    va_list ap;
    va_start(ap, fmt);
    fputs("qtui: ", stdout);
    vfprintf(stdout, fmt, ap);
    fputc('\n', stdout);
    fflush(stdout);
    va_end(ap);
}

/* ---- buffers, contexts and paths ---- */
typedef struct { cairo_t *cr; } QContext;

enum { OP_MOVE, OP_LINE, OP_CURVE, OP_ARC, OP_CLOSE };
typedef struct { int op; double v[6]; } PathOp;
typedef struct { GArray *ops; } QPath;

static void set_rgba(cairo_t *cr, int r, int g, int b, int a)
{
    cairo_set_source_rgba(cr, r / 255.0, g / 255.0, b / 255.0, a / 255.0);
}

cairo_surface_t *QCreateBuffer(int width, int height, int a, int r, int g, int b)
{
    cairo_surface_t *s = cairo_image_surface_create(CAIRO_FORMAT_ARGB32, width > 0 ? width : 1, height > 0 ? height : 1);
    cairo_t *cr = cairo_create(s);
    set_rgba(cr, r, g, b, a);
    cairo_set_operator(cr, CAIRO_OPERATOR_SOURCE);
    cairo_paint(cr);
    cairo_destroy(cr);
    return s;
}

void QDisposeBuffer(cairo_surface_t *s) { if (s) cairo_surface_destroy(s); }

QContext *QCreateContext(cairo_surface_t *s)
{
    QContext *c = g_new0(QContext, 1);
    if (s) c->cr = cairo_create(s);
    return c;
}

/* Closing ends the drawing; disposing frees what is left. */
void QCloseContext(QContext *c)
{
    if (c && c->cr) {
        cairo_surface_flush(cairo_get_target(c->cr));
        cairo_destroy(c->cr);
        c->cr = NULL;
    }
}

void QDisposeContext(QContext *c)
{
    if (!c) return;
    QCloseContext(c);
    g_free(c);
}

QPath *QCreatePath(void)
{
    QPath *p = g_new0(QPath, 1);
    p->ops = g_array_new(FALSE, TRUE, sizeof(PathOp));
    return p;
}

void QDisposePath(QPath *p)
{
    if (!p) return;
    g_array_free(p->ops, TRUE);
    g_free(p);
}

static void add_op(QPath *p, int op, double a, double b, double c, double d, double e, double f)
{
    PathOp o = { op, { a, b, c, d, e, f } };
    if (p) g_array_append_val(p->ops, o);
}

void QMoveTo(QPath *p, double x, double y) { add_op(p, OP_MOVE, x, y, 0, 0, 0, 0); }
void QLineTo(QPath *p, double x, double y) { add_op(p, OP_LINE, x, y, 0, 0, 0, 0); }
void QClosePath(QPath *p) { add_op(p, OP_CLOSE, 0, 0, 0, 0, 0, 0); }

/* A cubic curve from the current point, with two control points. */
void QCurveTo(QPath *p, double x1, double y1, double x2, double y2, double x3, double y3)
{
    add_op(p, OP_CURVE, x1, y1, x2, y2, x3, y3);
}

/* An arc of the ellipse in the rectangle x,y,w,h from angle a, sweeping alen degrees
 * counter-clockwise on the screen; a line joins the current point to the arc's start. */
void QArcTo(QPath *p, double x, double y, double w, double h, double a, double alen)
{
    add_op(p, OP_ARC, x, y, w, h, a, alen);
}

static void replay(cairo_t *cr, QPath *p)
{
    cairo_new_path(cr);
    for (guint i = 0; p && i < p->ops->len; i++) {
        PathOp *o = &g_array_index(p->ops, PathOp, i);
        double *v = o->v;
        switch (o->op) {
        case OP_MOVE: cairo_move_to(cr, v[0], v[1]); break;
        case OP_LINE: cairo_line_to(cr, v[0], v[1]); break;
        case OP_CURVE:
            if (!cairo_has_current_point(cr)) cairo_move_to(cr, v[0], v[1]);
            cairo_curve_to(cr, v[0], v[1], v[2], v[3], v[4], v[5]);
            break;
        case OP_ARC:
            if (v[2] <= 0 || v[3] <= 0) break;
            cairo_save(cr);
            cairo_translate(cr, v[0] + v[2] / 2, v[1] + v[3] / 2);
            cairo_scale(cr, v[2] / 2, -v[3] / 2);
            if (v[5] >= 0) cairo_arc(cr, 0, 0, 1, v[4] * G_PI / 180, (v[4] + v[5]) * G_PI / 180);
            else cairo_arc_negative(cr, 0, 0, 1, v[4] * G_PI / 180, (v[4] + v[5]) * G_PI / 180);
            cairo_restore(cr);
            break;
        case OP_CLOSE: cairo_close_path(cr); break;
        }
    }
}

/* Pen styles as the program numbers them: 0 marker (square ends), 1 ball point (round ends). */
static void set_pen(cairo_t *cr, double thickness, int penstyle)
{
    cairo_set_line_width(cr, thickness);
    cairo_set_line_cap(cr, penstyle == 0 ? CAIRO_LINE_CAP_SQUARE : CAIRO_LINE_CAP_ROUND);
    cairo_set_line_join(cr, CAIRO_LINE_JOIN_ROUND);
}

/* Fills the path when the fill colour is not -1, then strokes it. */
void QDrawPath(QContext *c, QPath *p, int r, int g, int b, int a, double thickness,
               int br, int bg, int bb, int ba, int penstyle)
{
    if (!c || !c->cr) return;
    cairo_t *cr = c->cr;
    replay(cr, p);
    if (br >= 0 && bg >= 0 && bb >= 0 && ba >= 0) {
        set_rgba(cr, br, bg, bb, ba);
        cairo_fill_preserve(cr);
    }
    if (thickness > 0) {
        set_rgba(cr, r, g, b, a);
        set_pen(cr, thickness, penstyle);
        cairo_stroke(cr);
    }
    cairo_new_path(cr);
}

static void paint_transformed(cairo_t *cr, cairo_surface_t *s, double angle, double sx, double sy,
                              double tx, double ty)
{
    cairo_save(cr);
    cairo_translate(cr, tx, ty);
    cairo_rotate(cr, angle * G_PI / 180);
    if (sx != 0 && sy != 0) cairo_scale(cr, sx, sy);
    cairo_set_source_surface(cr, s, 0, 0);
    cairo_paint(cr);
    cairo_restore(cr);
}

void QDrawBuffer(QContext *c, cairo_surface_t *other, double rotation, double scaleX, double scaleY,
                 double translateX, double translateY, int lowQuality)
{
    if (c && c->cr && other) paint_transformed(c->cr, other, rotation, scaleX, scaleY, translateX, translateY);
}

/* A copy of the buffer that keeps only what lies inside the path. */
cairo_surface_t *QClipBuffer(QPath *p, cairo_surface_t *buffer)
{
    if (!p || !buffer) return NULL;
    cairo_surface_t *s = cairo_image_surface_create(CAIRO_FORMAT_ARGB32,
        cairo_image_surface_get_width(buffer), cairo_image_surface_get_height(buffer));
    cairo_t *cr = cairo_create(s);
    replay(cr, p);
    cairo_clip(cr);
    cairo_set_source_surface(cr, buffer, 0, 0);
    cairo_paint(cr);
    cairo_destroy(cr);
    return s;
}

/* ---- text ---- */
static void set_font(cairo_t *cr, const char *family, int size, int bold, int italic)
{
    cairo_select_font_face(cr, family && *family ? family : "Sans",
        italic ? CAIRO_FONT_SLANT_ITALIC : CAIRO_FONT_SLANT_NORMAL,
        bold ? CAIRO_FONT_WEIGHT_BOLD : CAIRO_FONT_WEIGHT_NORMAL);
    cairo_set_font_size(cr, size > 0 ? size : 12);
}

/* Draws text with its top-left corner at x,y; the pen thickness is the font size. */
void QDrawText(QContext *c, const char *text, const char *font, double x, double y, int r, int g, int b,
               int a, int thickness, int isBold, int isItalic, int isUnderline)
{
    if (!c || !c->cr || !text) return;
    cairo_t *cr = c->cr;
    cairo_font_extents_t fe;
    cairo_text_extents_t te;
    set_font(cr, font, thickness, isBold, isItalic);
    cairo_font_extents(cr, &fe);
    cairo_text_extents(cr, text, &te);
    set_rgba(cr, r, g, b, a);
    cairo_move_to(cr, x, y + fe.ascent);
    cairo_show_text(cr, text);
    if (isUnderline) {
        cairo_set_line_width(cr, thickness > 20 ? thickness / 12.0 : 1.5);
        cairo_move_to(cr, x, y + fe.ascent + fe.descent / 2);
        cairo_rel_line_to(cr, te.x_advance, 0);
        cairo_stroke(cr);
    }
}

void QGetTextSize(QContext *c, const char *text, const char *font, int pointSize, int isBold, int isItalic,
                  int isUnderline, int *width, int *height)
{
    cairo_surface_t *tmp = cairo_image_surface_create(CAIRO_FORMAT_ARGB32, 1, 1);
    cairo_t *cr = cairo_create(tmp);
    cairo_font_extents_t fe;
    cairo_text_extents_t te;
    set_font(cr, font, pointSize, isBold, isItalic);
    cairo_font_extents(cr, &fe);
    cairo_text_extents(cr, text ? text : "", &te);
    *width = (int)ceil(te.x_advance);
    *height = (int)ceil(fe.ascent + fe.descent);
    cairo_destroy(cr);
    cairo_surface_destroy(tmp);
}

/* ---- images ---- */
static cairo_surface_t *surface_from_pixbuf(GdkPixbuf *pb)
{
    int w = gdk_pixbuf_get_width(pb), h = gdk_pixbuf_get_height(pb);
    int n = gdk_pixbuf_get_n_channels(pb), stride = gdk_pixbuf_get_rowstride(pb);
    const guchar *px = gdk_pixbuf_read_pixels(pb);
    cairo_surface_t *s = cairo_image_surface_create(CAIRO_FORMAT_ARGB32, w, h);
    unsigned char *dst = cairo_image_surface_get_data(s);
    int dstride = cairo_image_surface_get_stride(s);
    for (int y = 0; y < h; y++) {
        for (int x = 0; x < w; x++) {
            const guchar *p = px + y * stride + x * n;
            unsigned a = n == 4 ? p[3] : 255;
            ((guint32 *)(dst + y * dstride))[x] =
                (a << 24) | ((p[0] * a / 255) << 16) | ((p[1] * a / 255) << 8) | (p[2] * a / 255);
        }
    }
    cairo_surface_mark_dirty(s);
    return s;
}

static GdkPixbuf *pixbuf_from_surface(cairo_surface_t *s)
{
    cairo_surface_flush(s);
    int w = cairo_image_surface_get_width(s), h = cairo_image_surface_get_height(s);
    int sstride = cairo_image_surface_get_stride(s);
    unsigned char *src = cairo_image_surface_get_data(s);
    GdkPixbuf *pb = gdk_pixbuf_new(GDK_COLORSPACE_RGB, TRUE, 8, w, h);
    guchar *px = gdk_pixbuf_get_pixels(pb);
    int stride = gdk_pixbuf_get_rowstride(pb);
    for (int y = 0; y < h; y++) {
        for (int x = 0; x < w; x++) {
            guint32 v = ((guint32 *)(src + y * sstride))[x];
            unsigned a = v >> 24;
            guchar *p = px + y * stride + x * 4;
            p[0] = a ? ((v >> 16) & 255) * 255 / a : 0;
            p[1] = a ? ((v >> 8) & 255) * 255 / a : 0;
            p[2] = a ? (v & 255) * 255 / a : 0;
            p[3] = a;
        }
    }
    return pb;
}

/* Decodes PNG, JPEG and the other formats gdk-pixbuf reads, scaled down to fit maxW x maxH. */
cairo_surface_t *QLoadImage(const guchar *bytes, int length, const char *format, int maxW, int maxH,
                            int *outWidth, int *outHeight)
{
    *outWidth = *outHeight = 0;
    if (!bytes || length <= 0) return NULL;
    GdkPixbufLoader *loader = gdk_pixbuf_loader_new();
    gboolean ok = gdk_pixbuf_loader_write(loader, bytes, length, NULL);
    ok = gdk_pixbuf_loader_close(loader, NULL) && ok;
    GdkPixbuf *pb = ok ? gdk_pixbuf_loader_get_pixbuf(loader) : NULL;
    cairo_surface_t *s = NULL;
    if (pb) {
        int w = gdk_pixbuf_get_width(pb), h = gdk_pixbuf_get_height(pb);
        double f = 1;
        if (maxW > 0 && w > maxW) f = (double)maxW / w;
        if (maxH > 0 && h * f > maxH) f = (double)maxH / h;
        GdkPixbuf *scaled = f < 1 ? gdk_pixbuf_scale_simple(pb, MAX(1, (int)(w * f)), MAX(1, (int)(h * f)), GDK_INTERP_BILINEAR)
                                  : g_object_ref(pb);
        s = surface_from_pixbuf(scaled);
        *outWidth = gdk_pixbuf_get_width(scaled);
        *outHeight = gdk_pixbuf_get_height(scaled);
        g_object_unref(scaled);
    }
    g_object_unref(loader);
    return s;
}

static cairo_status_t append_bytes(void *closure, const unsigned char *data, unsigned int length)
{
    g_byte_array_append((GByteArray *)closure, data, length);
    return CAIRO_STATUS_SUCCESS;
}

/* The buffer as PNG bytes; they stay valid until the next call. */
guint8 *QReadData(cairo_surface_t *s, int *size)
{
    static GByteArray *last;
    if (last) g_byte_array_free(last, TRUE);
    last = g_byte_array_new();
    if (s) cairo_surface_write_to_png_stream(s, append_bytes, last);
    *size = last->len;
    return last->data;
}

void QDisposeByteArray(void *data) { free(data); }

/* Saves as PNG, JPG/JPEG, or another format gdk-pixbuf writes. */
int QSavePixmap(cairo_surface_t *s, const char *filename, const char *format)
{
    if (!s || !filename) return 0;
    char *f = g_ascii_strdown(format ? format : "png", -1);
    int ok;
    if (strcmp(f, "png") == 0) {
        ok = cairo_surface_write_to_png(s, filename) == CAIRO_STATUS_SUCCESS;
    } else {
        GdkPixbuf *pb = pixbuf_from_surface(s);
        const char *type = strcmp(f, "jpg") == 0 ? "jpeg" : f;
        if (strcmp(type, "jpeg") == 0) {
            GdkPixbuf *flat = gdk_pixbuf_composite_color_simple(pb, gdk_pixbuf_get_width(pb), gdk_pixbuf_get_height(pb),
                GDK_INTERP_NEAREST, 255, 8, 0xffffff, 0xffffff);
            ok = gdk_pixbuf_save(flat, filename, type, NULL, "quality", "90", NULL);
            g_object_unref(flat);
        } else {
            ok = gdk_pixbuf_save(pb, filename, type, NULL, NULL);
        }
        g_object_unref(pb);
    }
    g_free(f);
    return ok;
}

/* ---- the screen ---- */
typedef struct { cairo_surface_t *s; double angle, sx, sy; int tx, ty; } Item;
static cairo_surface_t *screen;
static GArray *items;
static int page_r = 255, page_g = 255, page_b = 255, page_a = 255;
static int style = 2, line_r, line_g, line_b, line_a = 255;
static double line_thickness = 1;
static GMutex screen_lock;

static void ensure_screen(void)
{
    if (screen) return;
    screen = QCreateBuffer(SCREEN_W, SCREEN_H, 255, 255, 255, 255);
    items = g_array_new(FALSE, FALSE, sizeof(Item));
}

/* The window on the X display: none when $DISPLAY names no display. */
static Display *display;
static cairo_surface_t *window_surface;

static void open_window(void)
{
    display = XOpenDisplay(NULL);
    if (!display) return;
    int sc = DefaultScreen(display);
    XSetWindowAttributes attributes = { .override_redirect = True };
    Window w = XCreateWindow(display, RootWindow(display, sc), 0, 0, SCREEN_W, SCREEN_H, 0, CopyFromParent,
                             InputOutput, CopyFromParent, CWOverrideRedirect, &attributes);
    XMapRaised(display, w);
    window_surface = cairo_xlib_surface_create(display, w, DefaultVisual(display, sc), SCREEN_W, SCREEN_H);
}

/* Shows the part x,y,w,h of the screen in the window; called with the screen locked. */
static void show(double x, double y, double w, double h)
{
    if (!window_surface) return;
    cairo_t *cr = cairo_create(window_surface);
    cairo_rectangle(cr, x, y, w, h);
    cairo_clip(cr);
    cairo_set_operator(cr, CAIRO_OPERATOR_SOURCE);
    cairo_set_source_surface(cr, screen, 0, 0);
    cairo_paint(cr);
    cairo_destroy(cr);
    cairo_surface_flush(window_surface);
    XFlush(display);
}

int QGetScreenSize(int *w, int *h)
{
    *w = SCREEN_W;
    *h = SCREEN_H;
    return 1;
}

/* Styles as the program numbers them: 0 ruled, 1 grid, 2 blank; 3 (between two passes) leaves the
 * page's style as it is. */
void QSetBackgroundStyle(int id, int r, int g, int b, int a, double thickness)
{
    if (id < 0 || id > 2) return;
    style = id;
    line_r = r; line_g = g; line_b = b; line_a = a;
    line_thickness = thickness;
}

/* Starts a new picture of the page: its colour and style, with no element shown yet. */
void QClearCanvas(int x, int y, int w, int h, int r, int g, int b, int a)
{
    ensure_screen();
    page_r = r; page_g = g; page_b = b; page_a = a;
    for (guint i = 0; i < items->len; i++) cairo_surface_destroy(g_array_index(items, Item, i).s);
    g_array_set_size(items, 0);
}

void QDrawCanvas(cairo_surface_t *buffer, int clipx, int clipy, int clipw, int cliph, double angle,
                 double scaleX, double scaleY, int translateX, int translateY, int lowQuality)
{
    ensure_screen();
    if (!buffer) return;
    Item it = { cairo_surface_reference(buffer), angle, scaleX, scaleY, translateX, translateY };
    g_array_append_val(items, it);
}

/* Paints the screen: page colour, ruling, then every element shown since the last clear. */
void QUpdate(int x, int y, int w, int h)
{
    ensure_screen();
    g_mutex_lock(&screen_lock);
    cairo_t *cr = cairo_create(screen);
    cairo_set_operator(cr, CAIRO_OPERATOR_SOURCE);
    set_rgba(cr, page_r, page_g, page_b, page_a);
    cairo_paint(cr);
    cairo_set_operator(cr, CAIRO_OPERATOR_OVER);
    if (style == 0 || style == 1) {
        set_rgba(cr, line_r, line_g, line_b, line_a);
        cairo_set_line_width(cr, line_thickness);
        for (int ly = RULING; ly < SCREEN_H; ly += RULING) {
            cairo_move_to(cr, 0, ly);
            cairo_line_to(cr, SCREEN_W, ly);
        }
        for (int lx = RULING; style == 1 && lx < SCREEN_W; lx += RULING) {
            cairo_move_to(cr, lx, 0);
            cairo_line_to(cr, lx, SCREEN_H);
        }
        cairo_stroke(cr);
    }
    for (guint i = 0; i < items->len; i++) {
        Item *it = &g_array_index(items, Item, i);
        paint_transformed(cr, it->s, it->angle, it->sx, it->sy, it->tx, it->ty);
    }
    cairo_destroy(cr);
    show(0, 0, SCREEN_W, SCREEN_H);
    g_mutex_unlock(&screen_lock);
}

static void live_ink(double x0, double y0, double c1x, double c1y, double c2x, double c2y, double x3,
                     double y3, int r, int g, int b, int a, double thickness, int penstyle)
{
    ensure_screen();
    g_mutex_lock(&screen_lock);
    cairo_t *cr = cairo_create(screen);
    set_rgba(cr, r, g, b, a);
    set_pen(cr, thickness, penstyle);
    cairo_move_to(cr, x0, y0);
    cairo_curve_to(cr, c1x, c1y, c2x, c2y, x3, y3);
    double x1, y1, x2, y2;
    cairo_stroke_extents(cr, &x1, &y1, &x2, &y2);
    cairo_stroke(cr);
    cairo_destroy(cr);
    show(x1, y1, x2 - x1, y2 - y1);
    g_mutex_unlock(&screen_lock);
}

/* Live ink: a curve from x1,y1 bent towards x2,y2, ending at x3,y3. */
void QLiveCurveTo(double x1, double y1, double x2, double y2, double x3, double y3, int r, int g, int b,
                  int a, double thickness, int capstyle)
{
    live_ink(x1, y1, x1 + 2.0 / 3 * (x2 - x1), y1 + 2.0 / 3 * (y2 - y1), x3 + 2.0 / 3 * (x2 - x3),
             y3 + 2.0 / 3 * (y2 - y3), x3, y3, r, g, b, a, thickness, capstyle);
}

void QLiveLineTo(double x1, double y1, double x2, double y2, int r, int g, int b, int a, double thickness)
{
    live_ink(x1, y1, x1, y1, x2, y2, x2, y2, r, g, b, a, thickness, 1);
}

cairo_surface_t *QMakeScreenshot(int x, int y, int w, int h)
{
    ensure_screen();
    if (w <= 0 || h <= 0) return NULL;
    cairo_surface_t *s = cairo_image_surface_create(CAIRO_FORMAT_ARGB32, w, h);
    cairo_t *cr = cairo_create(s);
    g_mutex_lock(&screen_lock);
    cairo_set_source_surface(cr, screen, -x, -y);
    cairo_paint(cr);
    g_mutex_unlock(&screen_lock);
    cairo_destroy(cr);
    return s;
}

/* ---- what a person would see ---- */
void QShowMessageBox(const char *text) { say("message box: %s", text); }
void QOpenMessageDialog(const char *text) { say("message dialog: %s", text); }
void QOpenRulerUnitDialog(void) { say("ruler unit dialog (answer: dialog 1 1 UNIT 0; 0 cm, 1 mm, 2 inch)"); }
void QShowOpenFileDialog(const char *filter) { say("open file dialog: %s", filter); }
void QShowSaveFileDialog(const char *filter) { say("save file dialog: %s", filter); }
void QSetCanvasVisible(int visible) { say("canvas visible: %d", visible); }
void QActivateWindow(void) { say("window activated"); }
/* The window answers only the context menu and the text editor that it shows. */
static int menu_shown, editor_open;

void QHideContextMenu(void) { menu_shown = 0; say("context menu hidden"); }
void QShowCloudDialog(const char *keyword) { say("cloud dialog: %s", keyword); }
void QLoadingCloudImageFinished(const char *url) { say("cloud image loaded: %s", url); }
void QShowVideo(const char *url) { say("video: %s", url); }
void QOpenWebBrowser(void) { say("web browser opened"); }
void QOpenEyeSIGHT(void) { say("EyeSIGHT opened"); }
void QToggleRecordBtn(void) { say("record button toggled"); }
void QSetIsMakingScreenshot(int making) { say("making screenshot: %d", making); }
void QToCanvas(void) { say("back to canvas"); }

void QCloudDialogLoadImages(const char *url1, const char *url2, const char *url3)
{
    say("cloud images: %s | %s | %s", url1 ? url1 : "", url2 ? url2 : "", url3 ? url3 : "");
}

void QStreamToEyeSIGHT(void *data, int w, int h)
{
    static int frames;
    say("EyeSIGHT frame %d %dx%d", ++frames, w, h);
}

void QSetContextMenu(char **items_, int length, int x, int y)
{
    GString *s = g_string_new(NULL);
    for (int i = 0; i < length; i++) g_string_append_printf(s, " %d=%s", i, items_[i]);
    menu_shown = 1;
    say("context menu at %d,%d:%s", x, y, s->str);
    g_string_free(s, TRUE);
}

void QShowTextEditorConfigured(int x, int y, int r, int g, int b, const char *text, const char *fontFamily,
                               int pointSize, int isBold, int isItalic, int isUnderline)
{
    editor_open = 1;
    say("text editor at %d,%d colour %d,%d,%d font %s %d bold %d italic %d underline %d: %s",
        x, y, r, g, b, fontFamily ? fontFamily : "", pointSize, isBold, isItalic, isUnderline, text ? text : "");
}

/* The page list: a tab for each page, one of them current; the program follows the tab shown. */
static int page_count = 1, page_current;

static void select_page(int index)
{
    page_current = index;
    say("page %d of %d shown", index + 1, page_count);
    if (page_cb) page_cb(index);
}

static void add_page_tab(void)
{
    page_current = page_count++;
    say("page added: %d pages", page_count);
}

void QAddPage(void) { add_page_tab(); }

void QSetPageNumber(int no)
{
    page_count = no > 0 ? no : 1;
    page_current = 0;
    say("pages: %d", page_count);
}

/* Removing the last tab shows the tab that is current then. */
void QRemoveLastPage(void)
{
    if (page_count > 1) page_count--;
    say("last page removed: %d pages", page_count);
    select_page(page_current < page_count ? page_current : page_count - 1);
}

/* A button is selected as if it were clicked: its action runs. */
void QSelectButton(int id)
{
    say("button selected: %d", id);
    if (button_cb) button_cb(id);
}

/* ---- input and the main loop ---- */
static GMainLoop *loop;
static GAsyncQueue *lines;
static gint64 not_before;
static int nesting;
static const char *END_OF_INPUT = "\x04";

static gpointer read_input(gpointer unused)
{
    char buf[4096];
    while (fgets(buf, sizeof buf, stdin)) {
        buf[strcspn(buf, "\r\n")] = 0;
        g_async_queue_push(lines, g_strdup(buf));
    }
    g_async_queue_push(lines, g_strdup(END_OF_INPUT));
    return NULL;
}

/* A widget moved, reported with its id (the program's WidgetType: 1 trash, 2 cloud) as a move. */
static void move_widget(const char *name, double x, double y)
{
    int id = !strcmp(name, "trash") ? 1 : !strcmp(name, "cloud") ? 2 : 0;
    if (!id) {
        say("no widget %s", name);
        return;
    }
    say("%s widget at %g,%g", name, x, y);
    if (widget_moved_cb) widget_moved_cb(id, 1, x, y);
}

static void finish(void)
{
    if (exiting_cb) exiting_cb();
    if (nesting > 0) {
        /* The program waits in a dialog and cannot return from Start: end here. */
        say("closed");
        exit(0);
    }
    g_main_loop_quit(loop);
}

static void handle(const char *line)
{
    char cmd[32] = "", rest[4000] = "";
    double x, y;
    int a, b, c, d;
    if (sscanf(line, "%31s %3999[^\n]", cmd, rest) < 1) return;
    if (!strcmp(cmd, "down") || !strcmp(cmd, "move") || !strcmp(cmd, "up")) {
        if (sscanf(rest, "%lf %lf", &x, &y) == 2 && pointer_cb)
            pointer_cb(0, cmd[0] == 'd' ? 0 : cmd[0] == 'm' ? 1 : 2, x, y);
    } else if (!strcmp(cmd, "button") && sscanf(rest, "%d", &a) == 1) {
        if (a == 3001) add_page_tab();
        if (button_cb) button_cb(a);
    } else if (!strcmp(cmd, "page") && sscanf(rest, "%d", &a) == 1) {
        if (a >= 0 && a < page_count) select_page(a);
        else say("no page %d", a);
    } else if (!strcmp(cmd, "menu") && sscanf(rest, "%d", &a) == 1) {
        if (!menu_shown) say("no context menu shown: menu %d ignored", a);
        else if (context_item_cb) context_item_cb(a);
    } else if (!strcmp(cmd, "color") && sscanf(rest, "%d %d %d %d", &a, &b, &c, &d) == 4) {
        if (color_cb) color_cb(a, b, c, d);
    } else if (!strcmp(cmd, "dialog") && sscanf(rest, "%d %d %d %d", &a, &b, &c, &d) == 4) {
        if (dialog_cb) dialog_cb(a, b, c, d);
    } else if (!strcmp(cmd, "text") && !editor_open) {
        say("no text editor open: text ignored");
    } else if (!strcmp(cmd, "text")) {
        char family[256];
        int size, bold, italic, underline, used = 0;
        if (sscanf(rest, "%lf %lf %d %255s %d %d %d %n", &x, &y, &size, family, &bold, &italic, &underline, &used) >= 7 && text_cb) {
            editor_open = 0;
            text_cb(rest + used, x, y, size, family, bold, italic, underline);
        }
    } else if (!strcmp(cmd, "file")) {
        if (filename_cb) filename_cb(rest);
    } else if (!strcmp(cmd, "cloud")) {
        if (cloud_search_cb) cloud_search_cb(rest);
    } else if (!strcmp(cmd, "pick")) {
        if (cloud_pick_cb) cloud_pick_cb(rest);
    } else if (!strcmp(cmd, "stamp")) {
        if (stamp_cb) stamp_cb(rest);
    } else if (!strcmp(cmd, "widget")) {
        /* widget [trash|cloud] X Y: the trash widget when none is named. */
        char name[16] = "trash";
        if (sscanf(rest, "%lf %lf", &x, &y) == 2 || sscanf(rest, "%15s %lf %lf", name, &x, &y) == 3)
            move_widget(name, x, y);
    } else if (!strcmp(cmd, "wait") && sscanf(rest, "%d", &a) == 1) {
        not_before = g_get_monotonic_time() + (gint64)a * 1000;
    } else if (!strcmp(cmd, "snap")) {
        ensure_screen();
        g_mutex_lock(&screen_lock);
        cairo_status_t st = cairo_surface_write_to_png(screen, rest);
        g_mutex_unlock(&screen_lock);
        say("snap %s: %s", rest, cairo_status_to_string(st));
    } else if (!strcmp(cmd, "quit")) {
        finish();
    } else if (cmd[0] != '#') {
        say("unknown command: %s", line);
    }
}

/* Handles the next input line when there is one and no wait holds it back. */
static gboolean next_line(void)
{
    if (g_get_monotonic_time() < not_before) return FALSE;
    char *line = g_async_queue_try_pop(lines);
    if (!line) return FALSE;
    if (!strcmp(line, END_OF_INPUT)) {
        g_free(line);
        finish();
        return TRUE;
    }
    handle(line);
    g_free(line);
    return TRUE;
}

static gboolean tick(gpointer unused)
{
    next_line();
    return G_SOURCE_CONTINUE;
}

/* Lets the loop run once and handles the next input line, for the program's waiting loops. */
void QProcessEvents(void)
{
    nesting++;
    g_main_context_iteration(NULL, FALSE);
    if (!next_line()) g_usleep(2000);
    nesting--;
}

/* The program closes the window: as when it is closed, the Exiting callback runs. */
void QExit(void)
{
    say("exit");
    if (exiting_cb) exiting_cb();
    if (loop) g_main_loop_quit(loop);
}

/* When the window shows, its first page tab is selected and the trash and cloud widgets are
 * placed in the bottom-right corner. */
static gboolean window_shown(gpointer unused)
{
    select_page(0);
    move_widget("trash", 1180, 700);
    move_widget("cloud", 1180, 600);
    return G_SOURCE_REMOVE;
}

void Start(void)
{
    ensure_screen();
    g_mutex_lock(&screen_lock);
    open_window();
    g_mutex_unlock(&screen_lock);
    lines = g_async_queue_new();
    loop = g_main_loop_new(NULL, FALSE);
    say("window shown %dx%d", SCREEN_W, SCREEN_H);
    /* The window takes a moment to appear before it takes input. */
    not_before = g_get_monotonic_time() + 500 * 1000;
    g_timeout_add(450, window_shown, NULL);
    g_thread_new("qtui-input", read_input, NULL);
    g_timeout_add(2, tick, NULL);
    g_main_loop_run(loop);
}
