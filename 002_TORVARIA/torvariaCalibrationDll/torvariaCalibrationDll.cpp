// torvariaCalibrationDll: the horizontal gain-map fit of TORVARIA. Both exports write the degree+1
// coefficients c0..c_degree of the least-squares polynomial y = sum of c_k * j^k in raw column
// units j, and return false, leaving output alone, where no fit exists.
#include <algorithm>
#include <cmath>
#include <vector>

#ifdef _WIN32
#define TORVARIA_API extern "C" __declspec(dllexport)
#define TORVARIA_CALL __cdecl
#else
#define TORVARIA_API extern "C" __attribute__((visibility("default")))
#define TORVARIA_CALL
#endif

// Laid out as MainWindow's TORVARIA_RECT; right and bottom are exclusive.
struct TORVARIA_RECT
{
    int left, right;
    int top, bottom;
};

// Fits in scaled units u = (j - mid) / half, where the normal equations stay well conditioned,
// then expands the polynomial back into powers of j.
static bool FitPolynomial(double* output, const std::vector<double>& xs, const std::vector<double>& ys, int degree)
{
    std::vector<double> distinct(xs);
    std::sort(distinct.begin(), distinct.end());
    distinct.erase(std::unique(distinct.begin(), distinct.end()), distinct.end());
    if (degree < 0 || (int)distinct.size() < degree + 1)
    {
        return false;
    }

    const int n = degree + 1;
    const double mid = (distinct.front() + distinct.back()) / 2;
    const double half = distinct.size() > 1 ? (distinct.back() - distinct.front()) / 2 : 1;

    std::vector<std::vector<double>> a(n, std::vector<double>(n + 1, 0.0));
    std::vector<double> powers(n);
    for (size_t i = 0; i < xs.size(); i++)
    {
        double u = (xs[i] - mid) / half;
        powers[0] = 1;
        for (int k = 1; k < n; k++) powers[k] = powers[k - 1] * u;
        for (int r = 0; r < n; r++)
        {
            for (int c = 0; c < n; c++) a[r][c] += powers[r] * powers[c];
            a[r][n] += powers[r] * ys[i];
        }
    }

    // Gaussian elimination with partial pivoting.
    for (int col = 0; col < n; col++)
    {
        int pivot = col;
        for (int r = col + 1; r < n; r++)
        {
            if (std::fabs(a[r][col]) > std::fabs(a[pivot][col])) pivot = r;
        }
        if (std::fabs(a[pivot][col]) < 1e-300) return false;
        std::swap(a[col], a[pivot]);
        for (int r = 0; r < n; r++)
        {
            if (r == col) continue;
            double f = a[r][col] / a[col][col];
            for (int c = col; c <= n; c++) a[r][c] -= f * a[col][c];
        }
    }

    // sum_k b_k ((j - mid) / half)^k = sum_k b_k / half^k * sum_i C(k, i) j^i (-mid)^(k - i)
    std::vector<double> coefficients(n, 0.0);
    for (int k = 0; k < n; k++)
    {
        double scaled = a[k][n] / a[k][k] / std::pow(half, k);
        double binomial = 1;
        for (int i = 0; i <= k; i++)
        {
            coefficients[i] += scaled * binomial * std::pow(-mid, k - i);
            binomial = binomial * (k - i) / (i + 1);
        }
    }
    std::copy(coefficients.begin(), coefficients.end(), output);
    return true;
}

// images holds count blocks of width*height pixels, each with its rect. The gain of a column is
// the mean of its pixels inside the areas, pooled over all the images; every stride-th column
// that has pixels enters the fit.
TORVARIA_API bool TORVARIA_CALL CalculateHorizontalGainMap(double* output, const unsigned short* images,
    int width, int height, int count, const TORVARIA_RECT* rects, int degree, int stride)
{
    std::vector<double> sums(width > 0 ? width : 0, 0.0), pixels(sums.size(), 0.0);
    for (int n = 0; n < count; n++)
    {
        const unsigned short* image = images + (size_t)n * width * height;
        const TORVARIA_RECT& r = rects[n];
        for (int i = std::max(r.top, 0); i < std::min(r.bottom, height); i++)
        {
            for (int j = std::max(r.left, 0); j < std::min(r.right, width); j++)
            {
                sums[j] += image[(size_t)i * width + j];
                pixels[j]++;
            }
        }
    }

    std::vector<double> xs, ys;
    for (int j = 0; j < width; j += std::max(stride, 1))
    {
        if (pixels[j] > 0)
        {
            xs.push_back(j);
            ys.push_back(sums[j] / pixels[j]);
        }
    }
    return FitPolynomial(output, xs, ys, degree);
}

// Fits the same polynomial to the count points (x[i], values[i]).
TORVARIA_API bool TORVARIA_CALL ExtractCurveFromPoints(double* output, const double* values, const int* x, int count, int degree)
{
    std::vector<double> xs(x, x + std::max(count, 0)), ys(values, values + std::max(count, 0));
    return FitPolynomial(output, xs, ys, degree);
}
