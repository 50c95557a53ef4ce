// Standalone support: lets the core run outside the Web UI frame.
Tridion.Standalone = true;
