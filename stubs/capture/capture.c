/*
 * Stand-in for the "capture" library through which the program reads the EyeSIGHT document
 * camera, a device this machine does not have. The camera it stands in for shows the picture
 * camera.png (beside this library): it gives that picture as YUV 4:2:2 (YUYV) frames of the size
 * asked, turned upside down as the camera, which looks down on the desk, delivers them.
 * YUV422toRGB888 converts a frame for real.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <gdk-pixbuf/gdk-pixbuf.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    int width, height;
    unsigned char *frame;
    int capturing;
} Camera;

static unsigned char clamp(double v) { return v < 0 ? 0 : v > 255 ? 255 : (unsigned char)(v + 0.5); }

/* The camera's picture, from the folder of this library. */
static GdkPixbuf *picture(void)
{
    Dl_info info;
    if (!dladdr((void *)picture, &info) || !info.dli_fname) return NULL;
    char *dir = g_path_get_dirname(info.dli_fname);
    char *file = g_build_filename(dir, "camera.png", NULL);
    GdkPixbuf *pb = gdk_pixbuf_new_from_file(file, NULL);
    g_free(dir);
    g_free(file);
    return pb;
}

Camera *open_device(const char *name)
{
    return g_new0(Camera, 1);
}

/* Makes the frame: the picture scaled to width x height, upside down, as YUYV; -1 when the
 * picture cannot be read. */
int init_device(Camera *cam, int width, int height)
{
    GdkPixbuf *pb = picture();
    if (!cam || !pb || width < 2 || height < 1) {
        if (pb) g_object_unref(pb);
        return -1;
    }
    GdkPixbuf *scaled = gdk_pixbuf_scale_simple(pb, width, height, GDK_INTERP_BILINEAR);
    GdkPixbuf *turned = gdk_pixbuf_rotate_simple(scaled, GDK_PIXBUF_ROTATE_UPSIDEDOWN);
    int n = gdk_pixbuf_get_n_channels(turned), stride = gdk_pixbuf_get_rowstride(turned);
    const guchar *px = gdk_pixbuf_read_pixels(turned);
    cam->width = width - width % 2;
    cam->height = height;
    cam->frame = g_malloc(cam->width * height * 2);
    for (int y = 0; y < height; y++) {
        for (int x = 0; x < cam->width; x += 2) {
            const guchar *a = px + y * stride + x * n, *b = a + n;
            double y0 = 0.299 * a[0] + 0.587 * a[1] + 0.114 * a[2];
            double y1 = 0.299 * b[0] + 0.587 * b[1] + 0.114 * b[2];
            double r = (a[0] + b[0]) / 2.0, bl = (a[2] + b[2]) / 2.0;
            double ym = (y0 + y1) / 2;
            unsigned char *o = cam->frame + (y * cam->width + x) * 2;
            o[0] = clamp(y0);
            o[1] = clamp((bl - ym) / 1.772 + 128);
            o[2] = clamp(y1);
            o[3] = clamp((r - ym) / 1.402 + 128);
        }
    }
    g_object_unref(turned);
    g_object_unref(scaled);
    g_object_unref(pb);
    return 0;
}

int start_capturing(Camera *cam)
{
    if (!cam || !cam->frame) return -1;
    cam->capturing = 1;
    return 0;
}

/* The current frame; NULL while the camera does not capture. */
unsigned char *read_frame(Camera *cam)
{
    return cam && cam->capturing ? cam->frame : NULL;
}

int stop_capturing(Camera *cam)
{
    if (!cam) return -1;
    cam->capturing = 0;
    return 0;
}

int uninit_device(Camera *cam)
{
    if (!cam) return -1;
    g_free(cam->frame);
    cam->frame = NULL;
    return 0;
}

Camera *close_device(Camera *cam)
{
    g_free(cam);
    return NULL;
}

/* Converts a YUYV frame into RGB, three bytes a pixel, in a buffer the caller frees. */
unsigned char *YUV422toRGB888(int width, int height, const unsigned char *src)
{
    if (!src || width < 2 || height < 1) return NULL;
    unsigned char *rgb = malloc((size_t)width * height * 3);
    for (int i = 0; i < width * height / 2; i++) {
        const unsigned char *s = src + i * 4;
        double u = s[1] - 128.0, v = s[3] - 128.0;
        for (int k = 0; k < 2; k++) {
            double y = s[k * 2];
            unsigned char *o = rgb + (i * 2 + k) * 3;
            o[0] = clamp(y + 1.402 * v);
            o[1] = clamp(y - 0.344 * u - 0.714 * v);
            o[2] = clamp(y + 1.772 * u);
        }
    }
    return rgb;
}
