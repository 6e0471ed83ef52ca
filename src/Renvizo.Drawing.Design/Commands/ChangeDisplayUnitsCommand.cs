/*
 * Undoable change of display units and precision for one of three targets: the application-wide
 * units service, a drawing view or a dimension. Each public constructor sets exactly one target,
 * and the private one stores the new values. Do saves the target's current values and applies the
 * new ones; Undo applies the saved ones.
 */
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>Changes the display units and precision of a view, a dimension or the application.</summary>
    public class ChangeDisplayUnitsCommand : Command
    {
        private readonly IDrawingUnitsService unitsService;
        private readonly DrawingView view;
        private readonly DimensionDrawObjectCollection dimension;
        private readonly DrawingUnits units;
        private readonly int precision;
        private DrawingUnits oldUnits;
        private int oldPrecision;

        public ChangeDisplayUnitsCommand(IDrawingUnitsService unitsService, DrawingUnits units, int precision)
            : this(units, precision)
        {
            this.unitsService = unitsService;
        }

        public ChangeDisplayUnitsCommand(DrawingView view, DrawingUnits units, int precision)
            : this(units, precision)
        {
            this.view = view;
        }

        public ChangeDisplayUnitsCommand(DimensionDrawObjectCollection dimension, DrawingUnits units, int precision)
            : this(units, precision)
        {
            this.dimension = dimension;
        }

        /// <summary>
        /// Leaves all three targets null, so it is used only through the public constructors.
        /// </summary>
        private ChangeDisplayUnitsCommand(DrawingUnits units, int precision)
        {
            this.units = units;
            this.precision = precision;
        }

        public override void Do()
        {
            // The service is checked first, then the view; when neither is set, the dimension is
            // taken as the target.
            if (this.unitsService != null)
            {
                // Saved on every Do, so a redo after an undo saves the values current at that
                // time.
                this.oldUnits = this.unitsService.DisplayUnits;
                this.oldPrecision = this.unitsService.DisplayPrecision;
            }
            else if (this.view != null)
            {
                this.oldUnits = this.view.DisplayUnits;
                this.oldPrecision = this.view.DisplayPrecision;
            }
            else
            {
                this.oldUnits = this.dimension.DisplayUnits;
                this.oldPrecision = this.dimension.DisplayPrecision;
            }
            this.Set(this.units, this.precision);
        }

        public override void Undo()
        {
            this.Set(this.oldUnits, this.oldPrecision);
        }

        private void Set(DrawingUnits units, int precision)
        {
            if (this.unitsService != null)
            {
                this.unitsService.DisplayUnits = units;
                this.unitsService.DisplayPrecision = precision;
            }
            else if (this.view != null)
            {
                this.view.DisplayPrecision = precision;
                this.view.DisplayUnits = units;
            }
            else
            {
                // The dimension takes units and precision in a single call rather than as two
                // property sets.
                this.dimension.SetDisplayUnits(units, precision);
            }
        }
    }
}
