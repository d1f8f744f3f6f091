/*
 * Stand-in for the imaging-plate scanner's SDK, vsp_sdk.dll: a plain replacement of the device,
 * with every export that Scanner_ZENROTIA_EXPLICIT.LoadDLL binds (cdecl, its structs laid out as
 * that file marshals them). The scanner's plate storage is the folder named by the environment
 * variable VSP_SCANNER_FOLDER, holding 16-bit grey images as binary PGM files (*.pgm); a name
 * ending in _HR is a high-resolution (HR) scan, any other a standard (SR) one. From a thread of
 * its own it reports: waiting while the folder is missing, ready while it is there; a file added
 * to the folder is a scan; an unreadable image is an error.
 */
#include <algorithm>
#include <atomic>
#include <chrono>
#include <cstdint>
#include <cstdio>
#include <cstring>
#include <ctime>
#include <filesystem>
#include <fstream>
#include <map>
#include <set>
#include <string>
#include <thread>
#include <vector>
#include <sys/stat.h>

namespace fs = std::filesystem;

enum { ss_disconnected = 0, ss_waiting = 1, ss_ready = 2, ss_scan = 3, ss_transfer = 4, ss_error = 7 };
enum { MAX_NAME_SIZE = 50, MAX_IMAGE_SIZE = 500 };

#pragma pack(push, 1)
struct PAT_NAME { char name[MAX_NAME_SIZE]; };
struct SCANNER_INFO {
    uint8_t struct_ver[4]; int8_t name[20]; uint8_t fw_ver[4], fpga_ver[4], ip_addr[4], mac_addr[6];
    uint8_t rserved1[2]; int8_t udi[51], rserved2[1]; int32_t status; uint8_t bytes[412];
};
struct CALLBACK_SET2 {
    void (*scanner_status_event)(int status);
    void (*image_rcv_done_event)(void *miverel_image);
    void (*image_list_rcv_done_event)(void *image_list);
    void (*image_list_rcv_with_name_done_event)(void *image_list);
    void (*image_progress_event)(int pct);
    void (*twain_scan_event)(void *file_name);
    void (*twain_cancel_event)();
};
#pragma pack(pop)
struct IMAGE_LIST {
    uint32_t cur_image_num; double image_date[MAX_IMAGE_SIZE]; uint8_t image_mode[MAX_IMAGE_SIZE];
    PAT_NAME name[MAX_IMAGE_SIZE]; uint32_t name_index[MAX_IMAGE_SIZE]; int8_t ip_size[MAX_IMAGE_SIZE];
};
struct MIVEREL_IMAGE { uint16_t offset; int8_t ip; uint8_t image_resolution; int32_t width, height; void *image_data; };
static_assert(sizeof(SCANNER_INFO) == 512 && sizeof(IMAGE_LIST) == 32008, "layout of Scanner_ZENROTIA_EXPLICIT");

static CALLBACK_SET2 g_cb;
static std::string g_folder;
static std::thread g_thread;
static std::atomic<bool> g_stop{false}, g_finished{true};
static std::atomic<int> g_status{ss_disconnected}, g_progress{0}, g_resolution{0}, g_acquire_after_scan{0};
static std::atomic<int> g_list_request{0};   // 0 none, 1 plain list, 2 list with names
static std::atomic<int> g_image_request{0};  // 1-based slot of the last list, 0 none
static std::vector<fs::path> g_list;          // the slots of the last list, oldest first
static PAT_NAME g_patient;
static SCANNER_INFO g_info;

static void report(int status)
{
    g_status = status;
    if (!g_stop && g_cb.scanner_status_event) g_cb.scanner_status_event(status);
}

static void pause_ms(int ms) { std::this_thread::sleep_for(std::chrono::milliseconds(ms)); }

static std::vector<fs::path> plates()
{
    std::vector<fs::path> found;
    std::error_code ec;
    for (auto &entry : fs::directory_iterator(g_folder, ec))
        if (entry.is_regular_file() && entry.path().extension() == ".pgm") found.push_back(entry.path());
    return found;
}

/* Reads a binary PGM header, leaving the stream at the first sample; true when the file also
 * holds all width*height samples of bytes each. */
static bool read_pgm_header(std::ifstream &in, const fs::path &path, int &width, int &height, int &bytes)
{
    std::string magic;
    long values[3];
    in >> magic;
    if (magic != "P5") return false;
    for (long &value : values) {
        while (in >> std::ws && in.peek() == '#') in.ignore(1 << 20, '\n');
        if (!(in >> value) || value <= 0) return false;
    }
    in.get();
    width = (int)values[0];
    height = (int)values[1];
    bytes = values[2] > 255 ? 2 : 1;
    std::error_code ec;
    return (uintmax_t)in.tellg() + (uintmax_t)width * height * bytes <= fs::file_size(path, ec);
}

static bool read_pgm(const fs::path &path, std::vector<uint16_t> &pixels, int &width, int &height)
{
    std::ifstream in(path, std::ios::binary);
    int bytes;
    if (!read_pgm_header(in, path, width, height, bytes)) return false;
    std::vector<unsigned char> raw((size_t)width * height * bytes);
    if (!in.read((char *)raw.data(), (std::streamsize)raw.size())) return false;
    pixels.resize((size_t)width * height);
    for (size_t i = 0; i < pixels.size(); i++)  // PGM samples are big-endian; the image is little-endian in memory
        pixels[i] = bytes == 2 ? (uint16_t)(raw[2 * i] << 8 | raw[2 * i + 1]) : raw[i];
    return true;
}

static int8_t plate_size(int width, int height)
{
    int side = width > height ? width : height;
    return side <= 1000 ? 0 : side <= 2000 ? 1 : side <= 3000 ? 2 : 3;
}

static uint8_t plate_mode(const fs::path &path)
{
    std::string stem = path.stem().string();
    return stem.size() >= 3 && stem.compare(stem.size() - 3, 3, "_HR") == 0 ? 1 : 0;
}

/* Sends one image as the scanner does; an unreadable file is an error. */
static void send_image(const fs::path &path, bool scanned)
{
    std::vector<uint16_t> pixels;
    int width = 0, height = 0;
    if (!read_pgm(path, pixels, width, height)) { report(ss_error); return; }
    if (scanned) report(ss_scan);
    report(ss_transfer);
    for (int pct = 0; pct <= 100 && !g_stop; pct += 25) {
        g_progress = pct;
        if (g_cb.image_progress_event) g_cb.image_progress_event(pct);
        pause_ms(20);
    }
    g_resolution = plate_mode(path);
    MIVEREL_IMAGE image{0, plate_size(width, height), (uint8_t)g_resolution.load(), width, height, pixels.data()};
    if (!g_stop && g_cb.image_rcv_done_event) g_cb.image_rcv_done_event(&image);
    report(ss_ready);
}

static double ole_date(const fs::path &path)
{
    struct stat st;
    if (stat(path.c_str(), &st) != 0) return 0;
    struct tm local;
    localtime_r(&st.st_mtime, &local);
    return (double)(st.st_mtime + local.tm_gmtoff) / 86400.0 + 25569.0;  // days since 1899-12-30
}

static void send_list(bool with_names)
{
    report(ss_transfer);
    std::vector<std::pair<double, fs::path>> dated;  // oldest first
    for (auto &path : plates()) dated.emplace_back(ole_date(path), path);
    std::sort(dated.begin(), dated.end());
    if (dated.size() > MAX_IMAGE_SIZE) dated.erase(dated.begin(), dated.end() - MAX_IMAGE_SIZE);
    static IMAGE_LIST list;
    std::memset(&list, 0, sizeof list);
    std::memset(list.ip_size, -1, sizeof list.ip_size);
    list.cur_image_num = (uint32_t)dated.size();
    g_list.clear();
    for (size_t i = 0; i < dated.size(); i++) {
        g_list.push_back(dated[i].second);
        std::ifstream in(g_list[i], std::ios::binary);
        int width = 0, height = 0, bytes;
        if (read_pgm_header(in, g_list[i], width, height, bytes)) list.ip_size[i] = plate_size(width, height);
        list.image_date[i] = dated[i].first;
        list.image_mode[i] = plate_mode(g_list[i]);
        list.name_index[i] = (uint32_t)i;
        std::snprintf(list.name[i].name, MAX_NAME_SIZE, "%s", g_list[i].stem().c_str());
    }
    auto done = with_names ? g_cb.image_list_rcv_with_name_done_event : g_cb.image_list_rcv_done_event;
    if (!g_stop && done) done(&list);
    report(ss_ready);
}

static void run()
{
    std::set<fs::path> known;
    std::map<fs::path, uintmax_t> growing;
    report(ss_waiting);
    while (!g_stop) {
        std::error_code ec;
        if (!fs::is_directory(g_folder, ec)) {
            if (g_status != ss_waiting) report(ss_waiting);
        } else if (g_status == ss_waiting || g_status == ss_disconnected) {
            auto stored = plates();
            known = std::set<fs::path>(stored.begin(), stored.end());
            report(ss_ready);
        } else if (int list = g_list_request.exchange(0)) {
            pause_ms(300);
            send_list(list == 2);
        } else if (int slot = g_image_request.exchange(0)) {
            if (slot <= (int)g_list.size()) send_image(g_list[slot - 1], false);
        } else {
            for (auto &path : plates()) {
                if (known.count(path)) continue;
                uintmax_t size = fs::file_size(path, ec);
                if (growing.count(path) && growing[path] == size) {  // written completely
                    known.insert(path);
                    growing.erase(path);
                    send_image(path, true);
                    break;
                }
                growing[path] = size;
            }
        }
        pause_ms(100);
    }
    g_finished = true;
}

extern "C" {

void close_scanner_sdk()
{
    if (!g_thread.joinable()) return;
    g_stop = true;
    // A thread held in a callback (waiting on the closing window's thread) is left to end alone.
    for (int i = 0; i < 100 && !g_finished; i++) pause_ms(20);
    if (g_finished) g_thread.join(); else g_thread.detach();
    g_status = ss_disconnected;
}

void open_scanner_sdk2(void *hwnd, const CALLBACK_SET2 *callbacks, const char16_t *dir_path)
{
    close_scanner_sdk();
    g_cb = *callbacks;
    const char *folder = std::getenv("VSP_SCANNER_FOLDER");
    g_folder = folder ? folder : "";
    g_stop = false;
    g_finished = false;
    g_thread = std::thread(run);
}

int open_scanner_sdk3(void *hwnd, const CALLBACK_SET2 *callbacks, const char16_t *dir_path)
{
    open_scanner_sdk2(hwnd, callbacks, dir_path);
    return 1;
}

int request_image_list() { return g_status == ss_ready ? (g_list_request = 1, 1) : 0; }
int request_image_list_with_name() { return g_status == ss_ready ? (g_list_request = 2, 1) : 0; }
int request_image(int index) { return g_status == ss_ready && index > 0 ? (g_image_request = index, 1) : 0; }
int get_scanner_status() { return g_status; }
int get_scan_progress() { return g_progress; }
uint8_t get_resolution() { return (uint8_t)g_resolution.load(); }

int show_option_dlg(int show)
{
    std::fprintf(stderr, "vsp_sdk stand-in: option dialog %s\n", show ? "shown" : "hidden");
    return 1;
}

int show_image_list_dlg(int show)
{
    std::fprintf(stderr, "vsp_sdk stand-in: image list dialog %s\n", show ? "shown" : "hidden");
    return 1;
}

int show_twain_main_dlg(int show)
{
    std::fprintf(stderr, "vsp_sdk stand-in: main dialog %s\n", show ? "shown" : "hidden");
    return 1;
}

int set_acquire_after_scan(int push_image) { g_acquire_after_scan = push_image; return 1; }

int get_scanner_information(SCANNER_INFO *info)
{
    if (!g_info.struct_ver[0]) {
        g_info.struct_ver[0] = 1;
        std::snprintf((char *)g_info.name, sizeof g_info.name, "VSP stand-in");
    }
    g_info.status = g_status;
    *info = g_info;
    return 1;
}

int delete_all_image_of_scanner()
{
    int removed = 0;
    for (auto &path : plates()) removed += fs::remove(path) ? 1 : 0;
    g_list.clear();
    return removed;
}

int set_patient_name(const PAT_NAME *patient_name) { g_patient = *patient_name; return 1; }

// No scanner is on the network here: none is listed and a connection is refused.
int connect_scanner_n2n(const char *tgtip) { return 0; }
int disconnect_scanner_n2n() { return 1; }
int update_scanner_name(const char *scanner_name)
{
    std::snprintf((char *)g_info.name, sizeof g_info.name, "%s", scanner_name);
    return 1;
}
void *get_scaner_listvector() { return nullptr; }
void *get_scaner_list_data() { return nullptr; }
int get_scaner_list_count() { return 0; }

}
