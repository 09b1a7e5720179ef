// Builds a small real PDF of text lines (invoices, library files).
using System.Text;

namespace ApiServer;

public static class Pdf
{
    private const int LinesPerPage = 50;
    private static readonly Encoding Latin1 = Encoding.Latin1;

    public static byte[] Build(string title, IReadOnlyList<string> lines)
    {
        var pages = lines.Chunk(LinesPerPage).ToList();
        if (pages.Count == 0)
        {
            pages.Add(Array.Empty<string>());
        }
        var kids = string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R"));
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            $"<< /Type /Pages /Kids [{kids}] /Count {pages.Count} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
        };
        for (var i = 0; i < pages.Count; i++)
        {
            var text = new StringBuilder();
            text.Append($"BT /F1 14 Tf 50 750 Td ({Escape(title)}) Tj /F1 10 Tf 14 TL 0 -24 Td");
            foreach (var line in pages[i])
            {
                text.Append($" ({Escape(line)}) Tj T*");
            }
            text.Append($" ET BT /F1 8 Tf 50 30 Td (Page {i + 1} of {pages.Count}) Tj ET");
            var content = text.ToString();
            objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] " +
                $"/Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
            objects.Add($"<< /Length {Latin1.GetByteCount(content)} >>\nstream\n{content}\nendstream");
        }

        using var output = new MemoryStream();
        void Write(string s) => output.Write(Latin1.GetBytes(s));
        Write("%PDF-1.4\n");
        var offsets = new List<long>();
        for (var i = 0; i < objects.Count; i++)
        {
            offsets.Add(output.Position);
            Write($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = output.Position;
        Write($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets)
        {
            Write($"{offset:D10} 00000 n \n");
        }
        Write($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return output.ToArray();
    }

    private static string Escape(string text)
    {
        var latin = new string((text ?? string.Empty).Select(c => c > 255 || char.IsControl(c) ? '?' : c).ToArray());
        return latin.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    }
}
