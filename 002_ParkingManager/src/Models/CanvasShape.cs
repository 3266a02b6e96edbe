namespace ParkingManager.Models
{
    public class CanvasShape
    {
        /// <summary>
        /// ShapeType is free text; a value outside the listed names is not rejected here.
        /// </summary>
        public string ShapeType { get; set; } = ""; // "Rectangle", "Ellipse", "Line", "Text"
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double X2 { get; set; } // Za Line
        public double Y2 { get; set; }
        public string Content { get; set; } // Za Text (npr. "WC" ili "Izlaz")
        /// <summary>
        /// Colors are hex strings; unset shapes get a dark fill and white outline.
        /// </summary>
        public string FillColor { get; set; } = "#2A2A3E";
        public string StrokeColor { get; set; } = "#FFFFFF";
        public double StrokeThickness { get; set; } = 2;
        public int Floor { get; set; } // Kojem spratu pripada ovaj oblik?
    }
}
