using System.Collections.Generic;
using System.Windows;

namespace ParkingManager.Services;

/// <summary>
/// Muestra pop-ups transitorios apilados junto a la esquina inferior derecha del
/// área de trabajo, similar a una notificación de escritorio. Se pueden acumular
/// varios a la vez: cuando uno se cierra, los restantes se recolocan para que no
/// se solapen.
/// </summary>
public static class ToastService
{
    private const double StackSpacing = 82; // alto de un toast + separación

    /// <summary>
    /// Only touched on the dispatcher thread (in Show and in Closed), so no lock is used.
    /// </summary>
    private static readonly List<ParkingManager.Windows.ToastWindow> _active = new();

    /// <summary>
    /// Muestra un toast con el icono, título y cuerpo indicados en el hilo de la UI.
    /// </summary>
    public static void Show(string icon, string title, string body)
    {
        // With no Application, the toast is dropped without being shown.
        Application.Current?.Dispatcher.InvokeAsync(() =>
        {
            var toast = new ParkingManager.Windows.ToastWindow(icon, title, body);
            toast.Closed += (_, _) =>
            {
                _active.Remove(toast);
                Reposition();
            };
            _active.Add(toast);
            // Positioned before Show so the window first appears in its slot.
            Reposition();
            toast.Show();
        });
    }

    private static void Reposition()
    {
        var area = SystemParameters.WorkArea;
        for (var i = 0; i < _active.Count; i++)
        {
            _active[i].Left = area.Right - _active[i].Width - 16;
            // Index 0 is the oldest toast and sits lowest. With a work-area bottom of 1040, tops
            // are 950, 868 and 786.
            _active[i].Top = area.Bottom - ((i + 1) * StackSpacing) - 8;
        }
    }
}
