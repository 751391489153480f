// The pages (bento.Views) name ViewIds without importing bento.Models, so every file of the app sees it.
global using bento.Models;
