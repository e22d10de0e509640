/*
 * Stand-in for the handwriting recognition engine "reco" (its "recognise" call), which is not
 * shipped with the project. It draws the strokes it is given into a picture and hands the
 * picture to Debian's tesseract-ocr (the tesseract command), then writes the lines it read into
 * the result buffer.
 *
 * The strokes come as text: "recognise " then, for each stroke, "M" and its first point, and "L"
 * before each further point, as "x,y" in whole numbers. The program passes them as a char array
 * without a length or an end mark, so the text is read while it keeps that form, and a number
 * beyond the screen's reach (more than 10000) ends it as well.
 */
#include <cairo.h>
#include <ctype.h>
#include <glib.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define RESULT_SIZE 1000
#define MAX_COORD 10000

typedef struct { int stroke; double x, y; } Point;

/* Reads a whole number at *p; FALSE when there is none or it is out of reach. */
static gboolean read_number(const char **p, double *value)
{
    const char *s = *p;
    int sign = 1, digits = 0;
    long v = 0;
    if (*s == '-') { sign = -1; s++; }
    while (isdigit((unsigned char)*s) && digits < 6) { v = v * 10 + (*s - '0'); s++; digits++; }
    if (digits == 0 || v > MAX_COORD) return FALSE;
    *value = sign * (double)v;
    *p = s;
    return TRUE;
}

/* The points of the strokes, in order; each "M" starts a new stroke. */
static GArray *parse(const char *text)
{
    GArray *points = g_array_new(FALSE, FALSE, sizeof(Point));
    const char *p = text;
    int stroke = -1;
    if (strncmp(p, "recognise ", 10) == 0) p += 10;
    while (*p == 'M' || (*p == 'L' && stroke >= 0)) {
        Point pt;
        const char *q = p + 1;
        if (*p == 'M') stroke++;
        if (!read_number(&q, &pt.x) || *q != ',') break;
        q++;
        if (!read_number(&q, &pt.y)) break;
        pt.stroke = stroke;
        g_array_append_val(points, pt);
        p = q;
    }
    return points;
}

/* Draws the strokes black on white, 120 pixels high, with a margin, and saves them as a PNG. */
static gboolean draw(GArray *points, const char *file)
{
    double minx = 1e9, miny = 1e9, maxx = -1e9, maxy = -1e9;
    for (guint i = 0; i < points->len; i++) {
        Point *pt = &g_array_index(points, Point, i);
        minx = MIN(minx, pt->x); miny = MIN(miny, pt->y);
        maxx = MAX(maxx, pt->x); maxy = MAX(maxy, pt->y);
    }
    double scale = 120.0 / MAX(maxy - miny, 1);
    if ((maxx - minx) * scale > 3000) scale = 3000 / (maxx - minx);
    int margin = 40;
    int w = (int)((maxx - minx) * scale) + 2 * margin, h = (int)((maxy - miny) * scale) + 2 * margin;
    cairo_surface_t *s = cairo_image_surface_create(CAIRO_FORMAT_RGB24, w, h);
    cairo_t *cr = cairo_create(s);
    cairo_set_source_rgb(cr, 1, 1, 1);
    cairo_paint(cr);
    cairo_set_source_rgb(cr, 0, 0, 0);
    cairo_set_line_width(cr, 10);
    cairo_set_line_cap(cr, CAIRO_LINE_CAP_ROUND);
    cairo_set_line_join(cr, CAIRO_LINE_JOIN_ROUND);
    for (guint i = 0; i < points->len; i++) {
        Point *pt = &g_array_index(points, Point, i);
        double x = margin + (pt->x - minx) * scale, y = margin + (pt->y - miny) * scale;
        if (i == 0 || pt->stroke != g_array_index(points, Point, i - 1).stroke) {
            cairo_move_to(cr, x, y);
            cairo_line_to(cr, x, y);
        } else {
            cairo_line_to(cr, x, y);
        }
    }
    cairo_stroke(cr);
    cairo_destroy(cr);
    gboolean ok = cairo_surface_write_to_png(s, file) == CAIRO_STATUS_SUCCESS;
    cairo_surface_destroy(s);
    return ok;
}

/* Returns 0 and the recognised lines, one a line; else an error code and its reason. */
int recognise(const char *text, char *result)
{
    GArray *points = parse(text);
    int error = 0;
    result[0] = 0;
    if (points->len == 0) {
        snprintf(result, RESULT_SIZE, "no strokes to recognise");
        error = 1;
    } else {
        char *file = g_build_filename(g_get_tmp_dir(), "reco-XXXXXX.png", NULL);
        int fd = g_mkstemp(file);
        char *command = NULL, *out = NULL, *err = NULL;
        int status = 0;
        if (fd >= 0) close(fd);
        command = g_strdup_printf("tesseract %s stdout --psm 7", file);
        if (fd < 0 || !draw(points, file)
            || !g_spawn_command_line_sync(command, &out, &err, &status, NULL) || status != 0) {
            snprintf(result, RESULT_SIZE, "tesseract failed: %s", err ? err : "");
            error = 2;
        } else {
            /* Blank lines and the page break tesseract ends with are left out. */
            char **lines = g_strsplit_set(out, "\n\f", -1);
            GString *text_out = g_string_new(NULL);
            for (int i = 0; lines[i]; i++) {
                char *line = g_strstrip(lines[i]);
                if (*line) g_string_append_printf(text_out, "%s%s", text_out->len ? "\n" : "", line);
            }
            g_strlcpy(result, text_out->str, RESULT_SIZE);
            if (text_out->len == 0) {
                snprintf(result, RESULT_SIZE, "nothing recognised");
                error = 3;
            }
            g_string_free(text_out, TRUE);
            g_strfreev(lines);
        }
        unlink(file);
        g_free(file);
        g_free(command);
        g_free(out);
        g_free(err);
    }
    g_array_free(points, TRUE);
    return error;
}
