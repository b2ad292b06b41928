/*
 * Stand-in for hamcal32.dll, the lookup library of the HamCall / Buckmaster call-sign CD, for
 * the one function the program calls (HamCall.LookupCallOnCD):
 *     int LookupCallSign(const char* path, const char* callSign, int length, char* buffer)
 * path is the CD's data folder as Windows writes it ("D:\HAM0\"). A drive letter is found where
 * Wine keeps it: $WINEPREFIX/dosdevices/d: (WINEPREFIX defaults to $HOME/.wine). The folder holds
 * hamcall.txt, a call data file in the form of the web stand-in's callbook.txt (a header line
 * naming the columns, fields split by |). The answer written to buffer (at most length bytes) is
 * the CD's raw record: each field is one byte naming it (182 and up) followed by its text, or
 * "Not found: CALL", or "Error: ..." when the data file cannot be read. Mono hands the buffer
 * back as UTF-8, so each byte of the record is written as its ISO-8859-1 character in UTF-8.
 * Returns 1 when the call was found, else 0. Built by the README's command into bin/, loaded
 * through the dllmap in src/app.config.
 */
#include <cctype>
#include <cstdlib>
#include <cstring>
#include <fstream>
#include <sstream>
#include <string>
#include <vector>

static std::vector<std::string> Split(const std::string& line)
{
    std::vector<std::string> fields;
    std::stringstream stream(line);
    std::string field;
    while (std::getline(stream, field, '|'))
    {
        fields.push_back(field);
    }
    return fields;
}

static std::string Upper(std::string text)
{
    for (size_t i = 0; i < text.size(); i++)
    {
        text[i] = (char)toupper((unsigned char)text[i]);
    }
    return text;
}

// "D:\HAM0\" -> "<prefix>/dosdevices/d:/HAM0/"
static std::string LinuxFolder(const std::string& path)
{
    std::string folder = path;
    for (size_t i = 0; i < folder.size(); i++)
    {
        if (folder[i] == '\\')
        {
            folder[i] = '/';
        }
    }
    if (folder.size() >= 2 && folder[1] == ':')
    {
        const char* prefix = getenv("WINEPREFIX");
        std::string root = prefix != NULL ? prefix : std::string(getenv("HOME") != NULL ? getenv("HOME") : "") + "/.wine";
        folder = root + "/dosdevices/" + (char)tolower((unsigned char)folder[0]) + ":" + folder.substr(2);
    }
    if (folder.empty() || folder[folder.size() - 1] != '/')
    {
        folder += '/';
    }
    return folder;
}

static void AppendLatin1(std::string& out, unsigned char c)
{
    if (c < 0x80)
    {
        out += (char)c;
    }
    else
    {
        out += (char)(0xC0 | (c >> 6));
        out += (char)(0x80 | (c & 0x3F));
    }
}

static std::string Record(const std::vector<std::string>& names, const std::vector<std::string>& fields)
{
    // The field numbers the program's reader picks out, with the column that fills each.
    static const struct { int number; const char* column; } map[] = {
        { 182, "CLASS" }, { 184, "FNAME" }, { 185, "MI" }, { 186, "NAME" }, { 187, "SUFFIX" }, { 188, "ADDR1" },
        { 191, "CITY" }, { 192, "STATE" }, { 193, "ZIP" }, { 198, "COUNTY" }, { 200, "LAT" }, { 201, "LON" },
        { 202, "GRID" }, { 216, "TENTEN" }, { 218, "IOTA" }, { 219, "FISTS" } };
    std::string out;
    for (size_t m = 0; m < sizeof(map) / sizeof(map[0]); m++)
    {
        AppendLatin1(out, (unsigned char)map[m].number);
        for (size_t i = 0; i < names.size() && i < fields.size(); i++)
        {
            if (names[i] == map[m].column)
            {
                for (size_t c = 0; c < fields[i].size(); c++)
                {
                    // Text stays below the field numbers, so a field ends where the next begins.
                    unsigned char ch = (unsigned char)fields[i][c];
                    AppendLatin1(out, ch < 0x80 ? ch : '?');
                }
            }
        }
    }
    return out;
}

extern "C" int LookupCallSign(const char* path, const char* callSign, int length, char* buffer)
{
    std::string folder = LinuxFolder(path != NULL ? path : "");
    std::string call = Upper(callSign != NULL ? callSign : "");
    std::string answer = "Not found: " + call;
    int found = 0;
    std::ifstream data((folder + "hamcall.txt").c_str());
    if (!data)
    {
        answer = "Error: no HamCall data at " + folder + "hamcall.txt";
    }
    std::vector<std::string> names;
    std::string line;
    while (data && std::getline(data, line))
    {
        if (!line.empty() && line[line.size() - 1] == '\r')
        {
            line.erase(line.size() - 1);
        }
        if (line.empty() || line[0] == '#')
        {
            continue;
        }
        std::vector<std::string> fields = Split(line);
        if (names.empty())
        {
            names = fields;
        }
        else if (!fields.empty() && Upper(fields[0]) == call)
        {
            answer = Record(names, fields);
            found = 1;
            break;
        }
    }
    if (buffer != NULL && length > 0)
    {
        size_t size = answer.size() < (size_t)length ? answer.size() : (size_t)length - 1;
        memcpy(buffer, answer.data(), size);
        buffer[size] = '\0';
    }
    return found;
}
