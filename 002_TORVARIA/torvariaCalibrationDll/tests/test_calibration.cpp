// Tests of torvariaCalibrationDll, called as MainWindow calls it.
#include <cmath>
#include <cstdio>
#include <vector>

struct TORVARIA_RECT { int left, right, top, bottom; };
extern "C" bool CalculateHorizontalGainMap(double*, const unsigned short*, int, int, int, const TORVARIA_RECT*, int, int);
extern "C" bool ExtractCurveFromPoints(double*, const double*, const int*, int, int);

static int failures = 0, passes = 0;
static void check(bool ok, const char* what)
{
    ok ? passes++ : failures++;
    if (!ok) std::printf("FAILED: %s\n", what);
}

static const double known[5] = {3000.0, 2.5, -3.0e-3, 2.0e-6, -5.0e-10};
static double curve(const double* c, double j) { return c[0] + c[1] * j + c[2] * j * j + c[3] * j * j * j + c[4] * j * j * j * j; }
static bool same_coefficients(const double* c)
{
    for (int k = 0; k < 5; k++)
        if (std::fabs(c[k] - known[k]) > 1e-3 * std::fabs(known[k])) return false;
    return true;
}

int main()
{
    // Calibrate_Click: two 1024-wide images packed back to back, each with its own area, whose
    // pooled column means follow the known curve (rows mix floor and ceiling to hit the fraction).
    const int width = 1024, height = 200;
    std::vector<unsigned short> images(2 * width * height, 0);
    TORVARIA_RECT rects[2] = {{0, 600, 10, 110}, {400, 1024, 50, 150}};
    for (int n = 0; n < 2; n++)
        for (int j = rects[n].left; j < rects[n].right; j++) {
            double y = curve(known, j);
            int ceil_rows = (int)std::lround((y - std::floor(y)) * 100);
            for (int i = rects[n].top; i < rects[n].bottom; i++)
                images[(size_t)n * width * height + i * width + j] = (unsigned short)(std::floor(y) + (i - rects[n].top < ceil_rows ? 1 : 0));
        }
    double gains[5] = {0};
    check(CalculateHorizontalGainMap(gains, images.data(), width, height, 2, rects, 4, 31), "gain map fits");
    check(same_coefficients(gains), "gain map gives the known coefficients back");

    // From Points: the same polynomial through picked points.
    std::vector<int> x = {5, 130, 260, 500, 640, 810, 1000};
    std::vector<double> values;
    for (int xi : x) values.push_back(curve(known, xi));
    double points[5] = {0};
    check(ExtractCurveFromPoints(points, values.data(), x.data(), (int)x.size(), 4), "points fit");
    check(same_coefficients(points), "points give the known coefficients back");

    // No fit: fewer distinct columns than degree+1, or no pixel in any area; output left alone.
    double untouched[5] = {7, 7, 7, 7, 7};
    std::vector<int> few = {10, 10, 20, 30, 40};
    check(!ExtractCurveFromPoints(untouched, values.data(), few.data(), 5, 4), "four distinct columns do not fit degree 4");
    TORVARIA_RECT empty[2] = {{100, 100, 0, 200}, {0, 1024, 120, 120}};
    check(!CalculateHorizontalGainMap(untouched, images.data(), width, height, 2, empty, 4, 31), "empty areas do not fit");
    TORVARIA_RECT narrow[2] = {{32, 60, 0, 200}, {100, 120, 0, 200}};
    check(!CalculateHorizontalGainMap(untouched, images.data(), width, height, 2, narrow, 4, 31), "areas holding too few stride columns do not fit");
    check(untouched[0] == 7 && untouched[4] == 7, "output left alone");

    std::printf("%d passed, %d failed\n", passes, failures);
    return failures ? 1 : 0;
}
